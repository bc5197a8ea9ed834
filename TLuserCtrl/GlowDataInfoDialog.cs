using System;
using TLftn;

namespace TLuserCtrl {
	/// <summary>
	/// Edits the description of one glow data and shows its file path and number of points.
	/// The caller sets glowData, treatment and composer before showing it; OK writes the text back.
	/// </summary>
	public class GlowDataInfoDialog : TreatmentInfoDialog {

		public GlowData glowData;

		protected override void setInfo() {
			lbDescription.Text = "Description of This Glow Data";
			tbDescription.Text = glowData.Tag;
			lbInfo.Text = "File : " + glowData.FilePath + "\r\n" +
				"Number of Points : " + glowData.getNumData();
		}

		protected override void writeBack() {
			glowData.Tag = tbDescription.Text;
		}
	}
}

/*
 * Edits a treatment's exposure description and lists its heating settings and glow-curve count.
 * The Load handler calls setInfo to fill the text box and info label from treatment. OK calls
 * writeBack and then marks composer as modified, while Cancel changes neither. Subclasses override
 * both methods to edit other objects with the same layout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TLdata;

namespace TLuserCtrl {
	/// <summary>
	/// Edits the description of a data set's exposure and shows its heating and its number of glow curves.
	/// The caller sets treatment and composer before showing it; OK writes the text back.
	/// </summary>
	public class TreatmentInfoDialog : System.Windows.Forms.Form {

		/// <summary>
		/// Must be set before the form loads, because setInfo reads it in the Load handler.
		/// </summary>
		public Treatment treatment;
		/// <summary>
		/// Must be set before OK is pressed; this class only sets its IsModified flag.
		/// </summary>
		public Composer composer;

		protected System.Windows.Forms.Label lbDescription;
		protected System.Windows.Forms.TextBox tbDescription;
		protected System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TreatmentInfoDialog() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Fills the description box and the information lines.
		/// </summary>
		protected virtual void setInfo() {
			TLftn.TempData tempData = treatment.tempData;
			tbDescription.Text = treatment.exposure.tag;
			lbInfo.Text = "Heating Method : " + tempData.getHeatingMethod() + "\r\n" +
				"Heating Rate : " + tempData.getBeta() + " K/sec\r\n" +
				"Start Temperature : " + tempData.getTemp0() + " K\r\n" +
				"Measuring Time : " + tempData.getMeasureTime() + " sec\r\n" +
				"Number of Glow Curves : " + treatment.dataList.Count;
		}

		protected virtual void writeBack() {
			treatment.exposure.tag = tbDescription.Text;
		}

		private void InfoDialog_Load(object sender, System.EventArgs e) {
			setInfo();
		}

		/// <summary>
		/// Runs before the dialog closes with OK, so IsModified becomes true even when the
		/// description is unchanged.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e) {
			writeBack();
			composer.IsModified = true;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lbDescription = new System.Windows.Forms.Label();
			this.tbDescription = new System.Windows.Forms.TextBox();
			this.lbInfo = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbDescription
			// 
			this.lbDescription.Location = new System.Drawing.Point(13, 9);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(300, 16);
			this.lbDescription.TabIndex = 0;
			this.lbDescription.Text = "Description of This Exposure";
			// 
			// tbDescription
			// 
			this.tbDescription.Location = new System.Drawing.Point(13, 27);
			this.tbDescription.Multiline = true;
			this.tbDescription.Name = "tbDescription";
			this.tbDescription.Size = new System.Drawing.Size(380, 51);
			this.tbDescription.TabIndex = 1;
			this.tbDescription.Text = "";
			// 
			// lbInfo
			// 
			this.lbInfo.Location = new System.Drawing.Point(13, 86);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(380, 80);
			this.lbInfo.TabIndex = 2;
			this.lbInfo.Text = "";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(297, 172);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(96, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(185, 172);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(104, 24);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "&Ok";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// TreatmentInfoDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(406, 204);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.tbDescription);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TreatmentInfoDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TreatmentInfoDialog";
			this.Load += new System.EventHandler(this.InfoDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}

using System;

namespace TLuserCtrl
{
	/// <summary>
	/// Summary description for ValChangeEventArgs.
	/// </summary>
	public class ValChangeEventArgs:EventArgs
	{
		/// <summary>
		/// Immutable event payload holding the new value of whichever marker was moved.
		/// </summary>
		private double val;

		public ValChangeEventArgs(double val)	{
			this.val = val;
		}
		public double Val {
			get { return val; }
		}
	}
}

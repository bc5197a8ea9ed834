/*
 * Carries a row and column index as event data; both are fixed at construction and read-only
 * afterward.
 */
using System;

namespace TLuserCtrl
{
	/// <summary>
	/// Summary description for TableEventArgs.
	/// </summary>
	public class TableEventArgs:EventArgs
	{
		private int row;
		private int col;

		public TableEventArgs(int row, int col) {
			this.row = row;
			this.col = col;
		}
		public int Row {
			get { return row; }
		}
		public int Col {
			get { return col; }
		}
	}
}

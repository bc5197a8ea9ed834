using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TLuserCtrl
{
	/// <summary>
	/// Summary description for Table.
	/// </summary>
	public class Table : System.Windows.Forms.UserControl
	{
		public delegate void TableClickHandler(object sender, TableEventArgs e);
		public delegate void TableDrawHandler(object sender, TableEventArgs e);

		public event TableClickHandler TableClick;
		public event TableDrawHandler TableDraw;

		protected Image imageOffscreen = null;
		protected Graphics gOffscreen = null;

		/// <summary>
		/// Rows and Cols are stored for callers; drawing and hit tests size themselves from Cont
		/// and Head.
		/// </summary>
		private int rows = 3;
		public int Rows {
			get {return rows;}
			set {rows = value;}
		}

		private int cols =3;
		public int Cols {
			get {return cols;}
			set {cols = value;}
		}

		public bool isNumbering = true;
		public bool isHeading = true;
		public float numWidth = 25F;

		private string[] head = null;
		public string[] Head {
			get {return head;}
			set {head = value;}
		}

		private float[] colWidth = null;
		public float[] ColWidth {
			get {return colWidth;}
			set {colWidth = value;}
		}

		private string[][] cont = null;
		public string[][] Cont {
			get {return cont;}
			// Setting Cont draws at once into the offscreen bitmap; the column widths and row
			// height worked out here are also used for hit testing clicks.
			set {cont = value; MyPaint();}
		}

		private float[] wt;
		private float ht;

		Brush backBrush = Brushes.White;
		Brush foreBrush = Brushes.Black;
		Font foreFont = new Font("Courier", 10, FontStyle.Regular);
		StringFormat drawFormat = new StringFormat();

		public Table()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			imageOffscreen = new Bitmap(Width, Height);
			gOffscreen = Graphics.FromImage(imageOffscreen);
		}


		// resizing of table recalculation
		private void Table_Resize(object sender, System.EventArgs e) {
			// A new, blank bitmap replaces the old one, which is released, and nothing redraws it,
			// so content shows again only after Cont is set.
			gOffscreen.Dispose();
			imageOffscreen.Dispose();
			imageOffscreen = new Bitmap(Width, Height);
			gOffscreen = Graphics.FromImage(imageOffscreen);
		}

		// draw operation of table
		private void MyPaint() {
			// cont is content in table type is 2 dim array
			// initial table row size and column size
			int nr = 0;
			int nc = 0;
			if (cont != null) {
				// count row size
				nr = cont.Length;
				// count column size
				nc = cont[0].Length;
			}
			// address -1 case that cont is null
			else if (head != null) {
				nc = head.Length;
			}
			wt = new float[nc];
			// With a heading, the height is shared by nr + 1 rows; without one, a zero row count
			// gives height 0 instead of dividing by zero.
			if (isHeading) ht = Height/(nr + 1F);
			// address the case of nr = 0 for divided by zero
			else if (nr != 0) ht = Height * 1F/nr;
			else ht = 0;
			for (int j = 0; j < nc; j++) {
				if (isNumbering) wt[j] = (Width - numWidth)/nc;
				else wt[j] = Width * 1f/nc;
			}
			// Rescales the equal widths by weight and keeps their sum. With width 155, numWidth 28
			// and weights 1.1, 1.5 and 2 (total 4.6), the base is 42.33 and the widths become
			// 30.37, 41.41 and 55.22, which add up to 127.
			if (colWidth != null) {
				float totalColWidth = 0f;
				for (int j = 0; j < colWidth.Length; j++) {
					totalColWidth += colWidth[j];
				}
				for (int j = 0; j < colWidth.Length; j++) {
					wt[j] = wt[j] * nc * colWidth[j] / totalColWidth;
				}
			}
			RectangleF rect; 
			float x = 0;
			float y = 0;

			if (isHeading) {
				if (isNumbering) {
					rect = new RectangleF(x, y, numWidth, ht);
					// The draw event fires before each cell fills, so a handler can call
					// setCellFormat to style that cell. -1 marks the header row or the number
					// column.
					OnTableDraw(new TableEventArgs(-1, -1));
					gOffscreen.FillRectangle(backBrush, rect);
					gOffscreen.DrawString("#", foreFont, foreBrush, rect, drawFormat);
					x += numWidth;
				}
				for (int j = 0; j < nc; j++) {
					rect = new RectangleF(x, y, wt[j], ht);
					OnTableDraw(new TableEventArgs(-1, j));
					gOffscreen.FillRectangle(backBrush, rect);
					gOffscreen.DrawString(head[j], foreFont, foreBrush, rect, drawFormat); 
					x += wt[j];
				}
				y += ht;
			}

			for (int j = 0; j < nr; j++) {
				x = 0;
				if (isNumbering) {
					rect = new RectangleF(x, y, numWidth, ht);
					OnTableDraw(new TableEventArgs(j, -1));
					gOffscreen.FillRectangle(backBrush, rect);
					gOffscreen.DrawString(""+(j+1), foreFont, foreBrush, rect, drawFormat);
					x += numWidth;
				}
				for (int k = 0; k < cont[j].Length; k++) {
					rect = new RectangleF(x, y, wt[k], ht);
					OnTableDraw(new TableEventArgs(j, k));
					gOffscreen.FillRectangle(backBrush, rect);
					gOffscreen.DrawString(cont[j][k], foreFont, foreBrush, rect, drawFormat); 
					x += wt[k];
				}
				y += ht;
			}

			x = 0; y = 0;
			if (isHeading) {
				y += ht;
				using (Pen pen = new Pen(Color.Blue,2)) gOffscreen.DrawLine(pen,0, y, Width, y);
			}
			x = 0;
			if (isNumbering) {
				x += numWidth;
				using (Pen pen = new Pen(Color.Blue,2)) gOffscreen.DrawLine(pen,x, 0, x, Height);
			}
			// Vertical lines mark the right edge of each column; horizontal lines are skipped
			// below the last row.
			for (int k = 0; k < nc; k++) {
				x += wt[k];
				gOffscreen.DrawLine(Pens.Gray,x, 0, x, Height);
			}
			for (int j = 0; j < nr; j++) {
				y += ht;
				if (j < nr -1) gOffscreen.DrawLine(Pens.Gray,0, y, Width, y);
			}
		}

		// draw the offscreen image of the table
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			// Painting only copies the bitmap; MyPaint does all the drawing.
			e.Graphics.DrawImage(imageOffscreen, 0, 0);		
		}

		/// <summary>
		/// The new brushes and font apply to cells drawn after this call, so they take effect on
		/// the next Cont assignment.
		/// </summary>
		public void setCellFormat(Brush backBrush, Brush foreBrush, Font foreFont) {
			this.backBrush = backBrush;
			this.foreBrush = foreBrush;
			this.foreFont = foreFont;
		}

		// mouse down event rising parameter of column number of cell value and line number of cell value
		protected virtual void OnTableClick(TableEventArgs e) {
			if (TableClick != null) TableClick(this, e);
		}
		
		protected virtual void OnTableDraw(TableEventArgs e) {
			if (TableDraw != null) TableDraw(this, e);
		}

		// get row and col info by mouse position
		private Point getRowCol(int x, int y) {
			if (cont != null) {
				int nr = cont.Length;
				int nc = cont[0].Length;
				int row;
				int col = -1;
				row = (int) (y / ht);
				if (isHeading) row--;

				float cx;
				int j;
				if (isNumbering) {
					if (x > numWidth) {
						cx = numWidth;
						for (j = 0; j < nc; j++) {
							cx += wt[j];
							if (x < cx) {
								col = j;
								break;
							}
						}
					}
				}
				else {
					cx = 0;
					for (j = 0; j < nc; j++) {
						cx += wt[j];
						if (x < cx) {
							col = j;
							break;
						}
					}
				}
				return new Point(row, col);
			}
			else return new Point(-1, -1);
		}

		private void Table_Load(object sender, System.EventArgs e) {
			// Cells are centred only once the control has loaded; anything drawn earlier uses the
			// default alignment.
			drawFormat.Alignment = StringAlignment.Center;
		}

		private void Table_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			Point p =  getRowCol(e.X, e.Y);
			OnTableClick(new TableEventArgs(p.X, p.Y));
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
				gOffscreen.Dispose();
				imageOffscreen.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "Table";
			this.Size = new System.Drawing.Size(512, 240);
			this.Load += new System.EventHandler(this.Table_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Table_MouseDown);
			this.Resize += new System.EventHandler(this.Table_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
	}

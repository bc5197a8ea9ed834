/*
 * Shows a treatment as tabs of Table grids beside a Graph2D, and lets the user reshape the
 * temperature profile by dragging on the graph when the profile is editable. Set treatment first,
 * then call allAdjust, which rebuilds the child controls and calls redrawAll. The graph mouse
 * handlers work as one drag sequence sharing isInside, deleteNodeNum, indexNum and isPicked: a
 * move hit-tests the curve, a press inserts and picks a node, a move while picked changes that
 * node, and a release ends the drag and rebuilds the profile table. Right-clicks either offer
 * deletion of the node under the cursor or raise RightClickOnTab.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TLdata;
using TLuserCtrl;
using TLgraph;
using TLftn;


namespace TLuserCtrl
{
	/// <summary>
	/// Summary description for TreatmentUC.
	/// </summary>
	public class TreatmentUC : System.Windows.Forms.UserControl
	{
		// deleat statement for right click
		public delegate void RightClickOnTabHandler(object sender, MouseEventArgs e);
		// for right click on conditon tab events
		public event RightClickOnTabHandler RightClickOnTab;

		/// <summary>
		/// When false, allAdjust shows only the graph, docked to fill the control, with no data
		/// tabs.
		/// </summary>
		bool showData = true;

		// control statement for selecting pages of tabs
		int __selectedPageNumber = 0;

		// control state for mouse operation
		bool isPicked = false;
		/// <summary>
		/// True only after a mouse move found the cursor within 6 temperature units of the profile
		/// and before the measure time; graph_MouseDown inserts a point only while it is true.
		/// </summary>
		bool isInside = false;

		// list number of controled node, index number
		int indexNum = -1;
		/// <summary>
		/// Node found under the cursor by the last mouse move, or -1; the context menu deletes this
		/// node, so the node acted on is the one hit by the last move before the menu opened.
		/// </summary>
		int deleteNodeNum = -1;

        /// <summary>
        /// Must be set before allAdjust, redrawAll or any graph mouse handler runs, since all of
        /// them dereference it directly.
        /// </summary>
        Treatment __treatment;
		
		public TreatmentUC()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		// treatment setting
		public Treatment treatment
		{
			get { return __treatment; }
			set { __treatment = value; }
		}

		// decide to show glow data
		public bool ShowData
		{
			get { return showData; }
			set { showData = value; }
		}
		
		public int selectedPageNumber
		{
			// Read from the tab control itself, so it also follows tab changes made by
			// left-clicks.
			get { return tcData.SelectedIndex; }
		}


		//allAdjust initial processs
		public void allAdjust() {
			// This also removes tcData and graph, which are added back below depending on
			// showData.
			this.Controls.Clear();
			if (showData) {
				this.Controls.Add(tcData);
				this.Controls.Add(graph);

				// Pixel height of one table row; tables and pages are (rows + 1) * lspace high to
				// leave room for the heading, e.g. 10 samples give 165 pixels.
				int lspace = 15;
                // respect glowdata number , draw each data
				for (int jj = 0; jj < __treatment.dataList.Count; jj++) {
					TLftn.GlowData g = (TLftn.GlowData) __treatment.dataList[jj];
					int nData = g.getNumData();

					TabPage tp = new TabPage();

					Label lg = new Label();

					Table tb = getDataTable(lspace, nData);

					lg.Font = new Font("Microsoft Sans Serif", 9, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
					lg.BackColor = Color.White;
					lg.ForeColor = Color.Purple;
					lg.Text = g.Tag;
					tp.Height = (nData + 1) * lspace;
					tp.AutoScroll = true;
					tp.Controls.Add(tb);
					tp.Controls.Add(lg);
					
					tcData.Controls.Add(tp);
					tp.Text = "glow " + (jj+1);
					lg.Location = new System.Drawing.Point(0,0);
					lg.Size = new Size(155, 30);
					
					string[][] cont = new string[nData][];
					if (nData >0) {
						double[] tarray = g.getTime();
						double[] Iarray = g.getIntensity();
						for (int i = 0; i<nData; i++) {
							cont[i] = new string[3];
							// Rounds to one decimal: 12.34 gives 123.9, truncated to 123, shown as
							// 12.3; the int cast truncates toward zero, so -1.26 gives -12.1, then
							// -12, shown as -1.2.
							cont[i][0] = "" + ((int)(tarray[i] * 10 + 0.5))/10d;
							// The temperature column is looked up from the glow data's temperature
							// data at each sample time.
							cont[i][1] = "" + ((int) ( g.getTempData().getTemp(tarray[i]) * 10 + 0.5))/10d;
							cont[i][2] = "" + Iarray[i];
						}
						// Setting Cont is what draws the table; with zero samples it stays blank.
						tb.Cont = cont;
					}
					
				}
				// With no glow data, the tab control shows the editable temperature profile
				// instead.
				if (__treatment.dataList.Count == 0) {
					tempTableRewrite();
				}
			}
			else {
				this.Controls.Add(graph);
				graph.Dock = DockStyle.Fill;
			}
			// The tooltip mentions dragging only when the mouse handlers will accept edits.
			if (__treatment.tempData.getIsEditable()) toolTip.SetToolTip (graph, "Graph Area\n By mouse drag on the temperature graph(Red), \n Temperature profile can be changed");
			else toolTip.SetToolTip (graph, "Graph Area");
			
			redrawAll();
		}


        // Rewrite tableForm TCFV
		private void tempTableRewrite () {
            // earse this tabControl
			tcData.Controls.Clear();
            // count dataDimension
			int nData = __treatment.tempData.getDataList().Count;
			int lspace = 15;

			TabPage tp = new TabPage();
			Label lg = new Label();
            // TempList table build
			Table tb = getDataTable(lspace, nData);

			lg.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			lg.BackColor = Color.White;
			lg.ForeColor = Color.Purple;
			lg.Text = "Time : Temperature Table (Editable by Mouse Drag)";
			tp.Height = (nData + 1) * lspace;
			tp.AutoScroll = true;
			tp.Controls.Add(tb);
			tp.Controls.Add(lg);
					
			tcData.Controls.Add(tp);
			tp.Text = "Temperature Profile";
			lg.Location = new System.Drawing.Point(0,0);
			lg.Size = new Size(155, 30);
					
			// The third column stays empty because profile points carry only time and temperature.
			string[][] cont = new string[nData][];

			if (nData >0) {
				for (int i = 0; i<nData; i++) {
					cont[i] = new string[3];
					// Each profile entry is a PointD whose X fills the sec column and Y the K
					// column.
					double x = ((PointD) (__treatment.tempData.getDataList()[i])).X;
					double y = ((PointD) (__treatment.tempData.getDataList()[i])).Y;
					cont[i][0] = "" + ((int)(x * 10 + 0.5))/10d;
					cont[i][1] = "" + ((int)(y * 10 + 0.5))/10d;
					cont[i][2] = "";
				}
				tb.Cont = cont;
			}
		}

		// redraw all graph by intvdata
		public void redrawAll() {
			// The treatment fills the graph, then Invalidate forces a repaint.
			__treatment.setGraph(graph);
			graph.Invalidate();
		}


		/// <summary>
		/// Widths 1.1:1.5:2 share what is left after the 28-pixel numbering column: of 127 pixels,
		/// sec gets about 30.4, K 41.4 and I 55.2.
		/// </summary>
		private Table getDataTable(int lspace, int dataDim) {
			Table tb = new Table();
			tb.Cols = 3;
			tb.Rows = dataDim;
			tb.numWidth = 28;
			tb.ColWidth = new float[] {1.1f,1.5f,2f};
			tb.Head = new string[] {"sec", "K", "I"};
			tb.Location = new System.Drawing.Point(0,30);
			tb.Size = new Size(155, (dataDim + 1) * lspace);

			return tb;
		}

		// recalculation of function and redraw by 
		private void adjustForTempValueChange() {
			// Relies on functionList holding a TLglow at every index below the trap count.
			for (int i = 0; i < __treatment.material.trapList.Count; i++) {
				((TLglow)__treatment.functionList[i]).forceRecalStage();
			}
			__treatment.IsModified = true;
			redrawAll();
		}

		// get mouse action sec in graph of treatment
		private double getTimeVal(MouseEventArgs e) {
			// Stays -999 when the graph has no bottom axis; the result is rounded to whole
			// seconds.
			double timeVal = -999;
			ArrayList alist = __treatment.getGraph().getAxisList();
			Axis ax = null;
			for (int i = 0; i<alist.Count; i++) {
				if (((Axis) alist[i]).getAxisPos() == Axis.BOTTOM) {
					ax = (Axis) alist[i];
					break;
				}
			}

			if (ax != null) {
				timeVal = ax.getDouble(e.X);
			}
			return Math.Round(timeVal,0);
		}

		//mouse action get temp val for adjust temp profile
		private double getTempVal(MouseEventArgs e) {
			// Uses the right axis, and stays -999 if the graph has none.
			double tempVal = -999;
			ArrayList alist = __treatment.getGraph().getAxisList();
			Axis ax = null;
			for (int i =0; i < alist.Count; i++) {
				if (((Axis) alist[i]).getAxisPos() == Axis.RIGHT) {
					ax = (Axis) alist[i];
					break;
				}
			}
			if (ax != null) {
				tempVal = ax.getDouble(e.Y);
			}
			return Math.Round(tempVal, 0);
		}


		// mouse certain operation
		private void graph_MouseMove(object sender, MouseEventArgs e) {
			// Every editing handler returns early when the profile is not editable, so no drag
			// state changes.
			if (!__treatment.tempData.getIsEditable()) return;

			isInside = false;

			// Cleared on each move so a node found earlier is not offered for deletion after the
			// cursor leaves the curve.
			deleteNodeNum = -1;
			double tVal = getTimeVal(e);
			double tempVal = getTempVal(e);

			// mouse operation is already mouse hold
			if (isPicked && e.Button == MouseButtons.Left) {
				System.Windows.Forms.Cursor.Current = Cursors.Hand;

				// adjust point value
				if (tempVal < 295 + 300 && tempVal > 305) {
					__treatment.tempData.changeOneNode(indexNum, tempVal);
					adjustForTempValueChange();
				}
			}
				// mouse operation is normal
			else if (Math.Abs(tempVal - __treatment.tempData.getTemp(tVal)) < 6 && tVal < __treatment.tempData.getMeasureTime()) {
				System.Windows.Forms.Cursor.Current = Cursors.Hand;
				isInside = true;
				deleteNodeNum = __treatment.tempData.getNodeNum(tVal);
			}
			else {
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		// mouse down action
		private void graph_MouseDown(object sender, MouseEventArgs e) {
			if (!__treatment.tempData.getIsEditable()) return;

			double tVal = getTimeVal(e);
			double tempVal = getTempVal(e);

			if (e.Button == MouseButtons.Right) {
			}

				// left button down is tempConfigture pattern operation is adjust
			else if (e.Button == MouseButtons.Left) {
				if (isInside) {
					// A negative index means no node was picked, which cancels the drag.
					indexNum = __treatment.tempData.insertOnePoint(tVal, tempVal);
					adjustForTempValueChange();
					if (indexNum < 0) {
						isPicked = false;
						System.Windows.Forms.Cursor.Current = Cursors.Default;
					}
					else {
						isPicked = true;
						System.Windows.Forms.Cursor.Current = Cursors.Hand;
					}
				}
			}
		}

		// after pushed button dead state
		private void graph_MouseUp(object sender, MouseEventArgs e) {
			if (!__treatment.tempData.getIsEditable()) return;
			System.Windows.Forms.Cursor.Current = Cursors.Default;
			isPicked = false;
			// The table is rebuilt once on release, not on every move; this clears tcData, so glow
			// tabs are replaced by the profile tab.
			tempTableRewrite();
			
		}

		// manipulation contextMenu in case that treatment form right button pushed
		private void cmGraph_Popup(object sender, EventArgs e) {
			// With no node under the cursor the menu is left empty.
			if (deleteNodeNum == -1) {
				cmGraph.MenuItems.Clear();
				return;
			}
			// The label shows the node number taken from the last mouse move.
			MenuItem mi = new MenuItem("Delete Node " + deleteNodeNum);
			mi.Click += new EventHandler(miDeleteNode_Click);
            cmGraph.MenuItems.Clear();

			// The item is added only when the menu was opened over the graph.
			if ( cmGraph.SourceControl == graph) {
				cmGraph.MenuItems.Add(mi);
			}
			else {
			}
		}

		//delete Node from ContextMenu
		private void miDeleteNode_Click(object sender, EventArgs e) {
			__treatment.tempData.deleteNode(deleteNodeNum);
			adjustForTempValueChange();
			// The menu is emptied so the next popup rebuilds it from a fresh hit test.
			cmGraph.MenuItems.Clear();
		}

		//tabPage state
		private void tcData_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			int i = 0;
			bool isSelected = false;

			if (e.Button == MouseButtons.Right) {
				// order of tabPage begin from top
				for (i = 0; i< tcData.TabCount; i++) {
					// detect tabPage end point is larger that mouse Pointer point
					if ( tcData.GetTabRect(i).Contains(e.Location)) {
						isSelected = true;
						break;
					}
				}
				// isSelected is on tabPage
				if (isSelected) {
					// A right-click on a tab also selects it before the event is raised.
					tcData.SelectedIndex = i;

					__selectedPageNumber = i;

					// 初期温度条件項目以外ならクリック処理
					if (tcData.Controls[i].Text  != "Temperature Profile") {
						OnRightClickOnTab(e);
					}
				}
			}
		}


		/// <summary>
		/// Raises RightClickOnTab with the original mouse arguments when a handler is attached.
		/// </summary>
		protected virtual void OnRightClickOnTab(MouseEventArgs e){
			if (RightClickOnTab != null) RightClickOnTab(this, e);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TabControl tcData;
		private TLgraph.Graph2D graph;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ContextMenu cmGraph;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.tcData = new System.Windows.Forms.TabControl();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.cmGraph = new System.Windows.Forms.ContextMenu();
			this.graph = new TLgraph.Graph2D();
			this.SuspendLayout();
			// 
			// tcData
			// 
			this.tcData.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left));
			this.tcData.Location = new System.Drawing.Point(0, 0);
			this.tcData.Name = "tcData";
			this.tcData.SelectedIndex = 0;
			this.tcData.Size = new System.Drawing.Size(180, 384);
			this.tcData.TabIndex = 1;
			this.tcData.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tcData_MouseUp);
			// 
			// cmGraph
			// 
			this.cmGraph.Popup += new System.EventHandler(this.cmGraph_Popup);
			this.graph.ContextMenu = this.cmGraph;
			// 
			// graph
			// 
			this.graph.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.graph.DataBackgroundColor = System.Drawing.Color.White;
			this.graph.Location = new System.Drawing.Point(180, 0);
			this.graph.Name = "graph";
			this.graph.Size = new System.Drawing.Size(284, 384);
			this.graph.TabIndex = 2;
			this.graph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.graph_MouseDown);
			this.graph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.graph_MouseMove);
			this.graph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.graph_MouseUp);
			// 
			// TreatmentUC
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.graph);
			this.Controls.Add(this.tcData);
			this.Name = "TreatmentUC";
			this.Size = new System.Drawing.Size(464, 384);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

	}
}

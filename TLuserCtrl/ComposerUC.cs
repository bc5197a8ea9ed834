/*
 * A Windows Forms control that shows a composer's treatments as tab pages, each hosting a
 * TreatmentUC, next to a scrolling panel of four tables: trap parameters, exposure n0 values,
 * instrument parameters and the list of unknowns. The host sets composer and viewProtocol and then
 * calls allAdjust, which rebuilds the tabs and, when a composer is set, lays out and refills the
 * tables through redrawTable. A click on a table cell either toggles a parameter's fixed flag or
 * opens a dialog on a copy of that parameter. Each accepted change sets IsModified, calls
 * resetUnknowns and then redraws, so the unknown numbers shown in the tables match the composer's
 * new order. Three events report to the host: unknowns changed (raised at the start of every table
 * redraw), selected page changed, and a request to save glow data.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TLgraph;
using TLftn;
using TLdata;

namespace TLuserCtrl
{
	public class ComposerUC : System.Windows.Forms.UserControl
	{
		public delegate void UnknownsChangeHandler(object sender, System.EventArgs e);
		private UnknownsChangeHandler unknownsChangeHandler;

		/// <summary>
		/// The add and remove accessors are marked Synchronized, so subscribing and unsubscribing
		/// lock on this control instance; the OnUnknownsChange raiser does not take that lock.
		/// </summary>
		public event UnknownsChangeHandler UnknownsChange 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				unknownsChangeHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				unknownsChangeHandler -= value;
			}
		}

		public delegate void SelectedPageNumberChangeHandler(object sender, System.EventArgs e);
		private SelectedPageNumberChangeHandler selectedPageNumberChangeHandler;
		public event SelectedPageNumberChangeHandler SelectedPageNumberChange
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				selectedPageNumberChangeHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				selectedPageNumberChangeHandler -= value;
			}
		}
		//Composer Usercontrol does not draw the graph itself; saving is handled by the subscriber
		public delegate void GlowDataSaveHandler(object sender, System.EventArgs e);
		private GlowDataSaveHandler glowDataSaveHandler;
		public event GlowDataSaveHandler GlowDataSave
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				glowDataSaveHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				glowDataSaveHandler -= value;
			}
		}

		private TLdata.Composer __composer;
		/// <summary>
		/// Write-only. Setting it does not refresh anything; the caller must call allAdjust
		/// afterwards to build the tabs and tables.
		/// </summary>
		public TLdata.Composer composer 
		{
			set {__composer = value;}
		}

		private int __selectedPageNumber = 0;
		/// <summary>
		/// Negative values are ignored, so the -1 that the tab control reports while no page is
		/// selected never overwrites the stored page. Every accepted set raises
		/// SelectedPageNumberChange, even when the value is the same as before.
		/// </summary>
		public int selectedPageNumber 
		{
			get {return __selectedPageNumber;}
			set 
			{
				if(value >= 0) 
				{
					__selectedPageNumber = value;
					OnSelectedPageNumberChange(new System.EventArgs());
				}
			}
		}

		private TLftn.ViewProtocol __viewProtocol;
		public TLftn.ViewProtocol viewProtocol 
		{
			get {return __viewProtocol;}
			set {__viewProtocol = value;}
		}

		/// <summary>
		/// Set by tUC_RightClickOnTab to the TreatmentUC whose glow-data tab was right-clicked. The
		/// glow-data menu items act on it, and a GlowDataSave subscriber can read it to find which
		/// data to save.
		/// </summary>
		private TreatmentUC __editingTreatmentUC;
		public TreatmentUC editingTreatmentUC 
		{
			get {return __editingTreatmentUC;}
		}


		/// <summary>
		/// Height in pixels of one table row and of each section label; redrawTable stacks every
		/// section in steps of this value.
		/// </summary>
		private int lspace = 15;

		// The table draw handlers hand these to every cell, so they are made once.
		private Font boldFont10 = new Font("Courier",10,FontStyle.Bold);
		private Font boldFont9 = new Font("Courier",9,FontStyle.Bold);
		private Font regularFont9 = new Font("Courier",9,FontStyle.Regular);
		private Font regularFont8 = new Font("Courier",8,FontStyle.Regular);
		/// <summary>
		/// Its colour is reassigned for each row-number cell in tbMaterial_TableDraw, so one brush
		/// serves every row.
		/// </summary>
		private SolidBrush rowNumberBrush = new SolidBrush(Color.Black);
		/// <summary>
		/// Background tint for the value column of the unknowns table when the value lies strictly
		/// inside its bounds.
		/// </summary>
		private SolidBrush valueBrush = new SolidBrush(Color.FromArgb(240,240,255));

		private System.Windows.Forms.TabControl tcAllData;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbExp;
		private System.Windows.Forms.Label lbGlobal;
		private System.Windows.Forms.Label lbUnknown;
		private System.Windows.Forms.LinkLabel lbAddTrap;
		private System.Windows.Forms.Label lbMaterial;
		private Table tbMaterial;
		private Table tbUnknown;
		private Table tbInstrument;
		private Table tbExposure;
		private System.Windows.Forms.ContextMenuStrip cmsOnTreatmentTab;
		private System.Windows.Forms.ToolStripMenuItem tsmShowTreatmentinfo;
		private System.Windows.Forms.ToolStripMenuItem tsmRemoveTreatment;
		private System.Windows.Forms.ContextMenuStrip cmsOnGlowDataTab;
		private System.Windows.Forms.ToolStripMenuItem tsmShowGlowDataInfo;
		private System.Windows.Forms.ToolStripMenuItem tsmRemoveGlowData;
		private System.Windows.Forms.ToolStripMenuItem tsmSaveGlowData;
		private System.ComponentModel.IContainer components = null;

		public ComposerUC()
		{
			InitializeComponent();
			initialSetting();
			allAdjust();
		}

		/// <summary>
		/// Designer properties are overwritten here. The material table has a model column plus
		/// seven parameter slots, matching the eight strings each row gets in materialTableRewrite.
		/// The exposure and instrument tables turn numbering off and carry their own row label in
		/// their first column.
		/// </summary>
		public void initialSetting()
		{
			tbMaterial.ColWidth = new float[]{5.5f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
			tbMaterial.Head = new string[]{"Type","E","s","R","N","A","mo","nc"};
			tbExposure.isNumbering = false;
			tbExposure.ColWidth = new float[]{4f, 2.3f, 8f, 8f, 8f};
			tbExposure.Head = new string[]{"what","It","min","value","max"};
			tbInstrument.isNumbering = false;
			tbInstrument.ColWidth = new float[]{4f, 2.3f, 8f, 8f, 8f};
			tbInstrument.Head = new string[]{"what","It","min","value","max"};
			tbUnknown.Head = new string[]{"min","value","max"};

		}

		/// <summary>
		/// The Add Trap link is shown only when at least one treatment exists, because
		/// addTrapDialog indexes treatmentList by the selected page. The tables are skipped while
		/// no composer is set, which is the case when this runs from the constructor.
		/// </summary>
		public void allAdjust()
		{
			tcAllDataAdjust();
			if(__composer != null)
			{
				if(__composer.treatmentList == null || __composer.treatmentList.Count <= 0) lbAddTrap.Visible = false;
				else lbAddTrap.Visible = true;
				redrawTable();
			}
		}

		public void tcAllDataAdjust()
		{
			// Adding pages below can move the tab control's selection and fire
			// SelectedIndexChanged, which writes into __selectedPageNumber, so the earlier choice
			// is kept in this local.
			int pageNumber = __selectedPageNumber;	//if commented out, selectedIndex Problem Occurs 
			// No page is selected while the pages are removed, so a focused page leaves cleanly.
			tcAllData.SelectedIndex = -1;
			tcAllData.Controls.Clear();
			if(__composer != null)
			{
				// Requires viewProtocol to be set whenever a composer is set, because its flags
				// are copied into each new TreatmentUC.
				for(int i = 0; i < __composer.treatmentList.Count; i++) 
				{
					TLdata.Treatment t = (TLdata.Treatment)__composer.treatmentList[i];
					System.Windows.Forms.TabPage tPage = new System.Windows.Forms.TabPage();
					tcAllData.Controls.Add(tPage);
					int j = 0, k = 0;
					// Finds the exposure this treatment uses by reference. The scan runs to the
					// end, so the last match wins; with no match j stays 0 and the tab reads E1.
					// Example: the first treatment using exposureList[1] gets the title "Set 1,
					// E2".
					while(k < __composer.exposureList.Count) 
					{
						if(__composer.exposureList[k] == t.exposure) 
						{
							j = k;
						}
						k++;
					}
					tPage.Text = "Set " + (i+1) + ", E" + (j+1); //set range of this treatment
					TreatmentUC tUC = new TreatmentUC();
					tUC.treatment = t;
					tUC.ShowData = __viewProtocol.showData;
					tUC.treatment.ShowTempGraph = __viewProtocol.showTempGraph;
					tUC.treatment.ShowEachTrapGraph = __viewProtocol.showEachTrapGraph;
					tUC.treatment.FillEachTrapGraph = __viewProtocol.fillEachTrapGraph;
					tUC.treatment.ShowSumGraph = __viewProtocol.showSumGraph;
					tUC.Dock = DockStyle.Fill;
					// Right-clicks on a glow-data tab inside the page come back here so the
					// glow-data menu can be shown.
					tUC.RightClickOnTab += new TreatmentUC.RightClickOnTabHandler(tUC_RightClickOnTab);
					tPage.Controls.Add(tUC);
					tUC.allAdjust();
				}
				// Restores the tab chosen before the rebuild. If a data set was removed and the
				// saved index is now past the last tab, the last tab is chosen instead.
				if(pageNumber >= __composer.treatmentList.Count) selectedPageNumber = pageNumber = __composer.treatmentList.Count - 1;
				// With no treatments, pageNumber becomes -1 and the tab control is left with no
				// selection, while the setter ignores -1 and the stored page number keeps its old
				// value.
				tcAllData.SelectedIndex = pageNumber;
			}
		}

		/// <summary>
		/// Records which TreatmentUC was clicked before showing the menu, because the menu handlers
		/// read __editingTreatmentUC.
		/// </summary>
		private void tUC_RightClickOnTab(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			__editingTreatmentUC = (TreatmentUC)sender;
			cmsOnGlowDataTab.Show(__editingTreatmentUC, e.Location);
		}
		
		/// <summary>
		/// Copies the current view flags into the existing TreatmentUCs without rebuilding the
		/// tabs. Each child of a page is cast to TreatmentUC, which holds as long as pages contain
		/// only what tcAllDataAdjust adds. Nothing is repainted here; redrawGraph or redrawAll does
		/// that.
		/// </summary>
		public void setGraphViewProtocol()
		{
			for(int i = 0; i < tcAllData.Controls.Count; i++) 
			{
				for(int j = 0; j < tcAllData.Controls[i].Controls.Count; j++) 
				{
					TreatmentUC tUC = (TreatmentUC)tcAllData.Controls[i].Controls[j];
					tUC.ShowData = __viewProtocol.showData;
					tUC.treatment.ShowTempGraph = __viewProtocol.showTempGraph;
					tUC.treatment.ShowEachTrapGraph = __viewProtocol.showEachTrapGraph;
					tUC.treatment.FillEachTrapGraph = __viewProtocol.fillEachTrapGraph;
					tUC.treatment.ShowSumGraph = __viewProtocol.showSumGraph;
				}
			}
		}
		
		/// <summary>
		/// Graphs first, then tables; redrawTable also raises UnknownsChange.
		/// </summary>
		public void redrawAll()
		{
			redrawGraph();
			redrawTable();
		}

		public void redrawGraph()
		{
			for(int i = 0; i < tcAllData.Controls.Count; i++) 
			{
				for(int j = 0; j < tcAllData.Controls[i].Controls.Count; j++) 
				{
					TreatmentUC tUC = (TreatmentUC)tcAllData.Controls[i].Controls[j];
					tUC.redrawAll();
				}
			}
		}

		/// <summary>
		/// The new trap's index is the current trap count. Example: with 2 traps the index is 2 and
		/// the title reads "Add Trap : 3(th) Trap". The dialog works on the selected page's
		/// treatment. On Cancel the composer is not marked modified here and nothing is redrawn.
		/// </summary>
		public void addTrapDialog()
		{
			TrapDialog td = new TrapDialog();
			td.composer = __composer;
			td.isEditingMode = false;
			td.currTreatment = (TLdata.Treatment)__composer.treatmentList[__selectedPageNumber];
			int trapIndex = __composer.material.getNumberOfTrap();
			td.currTrapIndex = trapIndex;
			td.Text = "Add Trap : " + (trapIndex + 1) + "(th) Trap";
			if(td.ShowDialog() == DialogResult.OK) {
				__composer.IsModified = true;
				__composer.resetUnknowns();
				redrawAll();
			} else {
			}
			td.Dispose();
			td = null;
		}

		private string getStr(double val) 
		{
			return String.Format("{0,5:E}",val);
		}
		
		/// <summary>
		/// Lays the sections out top to bottom. Each table is one header row plus its data rows
		/// tall, followed by a 10 px gap. Starting from AutoScrollPosition.Y, which is zero or
		/// negative when scrolled, keeps the positions right inside the scrolled panel. Example,
		/// unscrolled with 2 traps: labels at 0, material table at 15 and 45 tall, exposure label
		/// at 70.
		/// </summary>
		private void redrawTable() 
		{
			OnUnknownsChange(new System.EventArgs()); //Update graph related to this change
			int t_ypos = panel1.AutoScrollPosition.Y;
			int mn = __composer.material.trapList.Count;
			lbMaterial.Top = t_ypos;
			lbAddTrap.Top = t_ypos;
			t_ypos += lspace;
			tbMaterial.Top = t_ypos;
			tbMaterial.Height = ((mn + 1) * lspace); //table head space
			t_ypos += (mn + 1) * lspace + 10;
			materialTableRewrite();

			// exposureTableRewrite fills one row per n0List entry, so this height matches the row
			// count when each exposure holds one entry per trap.
			int en = __composer.material.getNumberOfTrap() * __composer.exposureList.Count;
			lbExp.Top = t_ypos;
			t_ypos += lspace;
			tbExposure.Top = t_ypos;
			tbExposure.Height = ((en + 1) * lspace);
			t_ypos += (en + 1) * lspace + 10;
			exposureTableRewrite();

			int in_ = __composer.instrument.paramArray.Length;
			lbGlobal.Top = t_ypos;
			t_ypos += lspace;
			tbInstrument.Top = t_ypos;
			tbInstrument.Height = ((in_ + 1) * lspace);
			t_ypos += (in_ + 1) * lspace + 10;
			instrumentTableRewrite();
			
			lbUnknown.Top = t_ypos;
			t_ypos += lspace;
			tbUnknown.Top = t_ypos;
			// unknownTableRewrite sets the height of the unknowns table itself.
			unknownTableRewrite();
			tbUnknown.Invalidate();
			tbMaterial.Invalidate();
			tbExposure.Invalidate();
			tbInstrument.Invalidate();
		}

		/// <summary>
		/// Each row is the kinetic model string plus seven slots. Slot j+1 holds "Fix" or the
		/// parameter's 1-based unknown order, and unused slots stay empty. Example: three
		/// parameters with the second fixed and the others unknowns 4 and 5 give
		/// {model,"4","Fix","5","","","",""}. No traps leaves Cont null.
		/// </summary>
		private void materialTableRewrite() 
		{
			int n = __composer.material.trapList.Count;
			if(n > 0) 
			{
				string[][] tStr = new string[n][];
				for(int i = 0; i < n; i++) 
				{
					TLdata.Trap tc = (TLdata.Trap)__composer.material.trapList[i];
					int m = tc.getNumParameters();
					tStr[i] = new string[]{tc.getKineticModelStr(),"","","","","","",""};
					for(int j = 0; j < m; j++) 
					{
						if(tc.param[j].isFixed) tStr[i][j+1] = "Fix"; 
							else tStr[i][j+1]="" + (__composer.getUnknownOrder(tc.param[j]) + 1);
					}
				}
				tbMaterial.Cont = tStr;
			} else tbMaterial.Cont = null;
		}

		/// <summary>
		/// Rows run through the exposures in list order and through each exposure's n0List inside
		/// that, with the label "E&lt;exposure&gt;-#&lt;entry&gt;". Example: the third entry of the
		/// second exposure is "E2-#3". tbExposure_TableClick walks the same order to map a row
		/// back.
		/// </summary>
		private void exposureTableRewrite()
		{
			int m = __composer.material.getNumberOfTrap() * __composer.exposureList.Count;
			if(m > 0) 
			{
				string[][] tStr = new string[m][];
				int k=0;
				for(int i = 0; i < __composer.exposureList.Count; i++) 
				{
					TLftn.Exposure ec = (TLftn.Exposure)__composer.exposureList[i];
					for(int j = 0; j < ec.n0List.Count; j++) 
					{
						string s2;
						TLftn.Parameter p = (TLftn.Parameter)ec.n0List[j];
						if(p.isFixed) s2 = "Fix"; else s2 = "" + (__composer.getUnknownOrder(p) + 1);
						string s0 = "E" + (i+1) + "-#" + (j+1);
						tStr[k++] = new string[]{s0, s2, getStr(p.minVal),getStr(p.val),getStr(p.maxVal)};
					}
				}
				tbExposure.Cont = tStr;
			} else tbExposure.Cont = null;
		}

		private void instrumentTableRewrite()
		{
			// Row labels depend only on position: row 0 is noise, row 1 acceptance, and every
			// later row is labelled "Bk R". Cont is always an array here, empty when there are no
			// parameters.
			int n = __composer.instrument.paramArray.Length;
			string[][] tStr = new string[n][];
			for(int i = 0; i < n; i++) 
			{
				string s2;
				if(__composer.instrument.paramArray[i].isFixed) s2 = "Fix"; 
				else s2 = "" + (__composer.getUnknownOrder(__composer.instrument.paramArray[i]) + 1);
				string s0;
				if(i == 0) s0 = "Noi."; 
				else if(i == 1) s0 = "Acc."; 
				else s0 = "Bk R";
				tStr[i] = new string[]{s0, s2, 
										getStr(__composer.instrument.paramArray[i].minVal),
										getStr(__composer.instrument.paramArray[i].val),
										getStr(__composer.instrument.paramArray[i].maxVal)};
			}
			tbInstrument.Cont = tStr;
		}
	
		/// <summary>
		/// Row i shows getUnknownParameter(i) for i below the length of the composer's unknowns
		/// array. The height is set even when the list is empty, leaving room for the header only.
		/// </summary>
		private void unknownTableRewrite()
		{
			int m = __composer.unknowns.Length;
			tbUnknown.Height = (m + 1) * lspace;
			if(m > 0) 
			{
				string[][] tStr = new string[m][];
				for(int i = 0; i < m; i++) 
				{
					TLftn.Parameter pm = __composer.getUnknownParameter(i);
					tStr[i] = new string[]{getStr(pm.minVal), getStr(pm.val), getStr(pm.maxVal)};
				}
				tbUnknown.Cont = tStr;
			} else tbUnknown.Cont = null;
		}

		/// <summary>
		/// Parameter slots are green for "Fix", red for an unknown number and blank when unused.
		/// Model-column text cycles through ColorSet.color[1] to [11] by row; for example, row 12
		/// uses color[2].
		/// </summary>
		private void tbMaterial_TableDraw(object sender, TableEventArgs e)
		{
			if(e.Col >= 1 && e.Row >= 0) 
			{ //Content of Material table
				if(tbMaterial.Cont[e.Row][e.Col] == "Fix") 
					tbMaterial.setCellFormat(Brushes.Green,Brushes.White,boldFont10);
				else if(tbMaterial.Cont[e.Row][e.Col] != "")
					tbMaterial.setCellFormat(Brushes.Red,Brushes.White,boldFont10);
				else tbMaterial.setCellFormat(Brushes.White,Brushes.Black,boldFont10);
			} else if(e.Col == -1 || e.Row == -1) 
			{ //Head of Material table
				tbMaterial.setCellFormat(Brushes.White,Brushes.Black,boldFont10);
			} else if(e.Col == 0) 
			{ //Row number
				rowNumberBrush.Color = ColorSet.color[e.Row%11+1];
				tbMaterial.setCellFormat(Brushes.White,rowNumberBrush,boldFont10);
			} else tbMaterial.setCellFormat(Brushes.White,Brushes.Black,regularFont9);
		}

		private void tbInstrument_TableDraw(object sender, TableEventArgs e)
		{
			// Every data cell in column 1 is either "Fix" (green) or an unknown number (red), so
			// there is no blank case as in the material table.
			if(e.Col == 1 && e.Row >= 0) 
			{ //Fix / unknown order column of Instrument table
				if(tbInstrument.Cont[e.Row][e.Col] == "Fix") 
					tbInstrument.setCellFormat(Brushes.Green,Brushes.White,boldFont10);
				else tbInstrument.setCellFormat(Brushes.Red,Brushes.White,boldFont10);
			} else if(e.Col == -1 || e.Row == -1) 
			{ //Head of Instrument table
				tbInstrument.setCellFormat(Brushes.White,Brushes.Black,boldFont10);
			} else if(e.Col == 0) 
			{
				tbInstrument.setCellFormat(Brushes.White,Brushes.Black,boldFont9);
			} else tbInstrument.setCellFormat(Brushes.White,Brushes.Black,regularFont8);
		}

		private void tbExposure_TableDraw(object sender, TableEventArgs e)
		{
			if(e.Col == 1 && e.Row >= 0) 
			{ //Fix / unknown order column of Exposure table
				if(tbExposure.Cont[e.Row][e.Col] == "Fix") 
					tbExposure.setCellFormat(Brushes.Green,Brushes.White,boldFont10);
				else tbExposure.setCellFormat(Brushes.Red,Brushes.White,boldFont10);
			} else if(e.Col == -1 || e.Col == 0 || e.Row == -1) 
			{ //Head of Exposure table
				tbExposure.setCellFormat(Brushes.White,Brushes.Black,boldFont10);
			} else tbExposure.setCellFormat(Brushes.White,Brushes.Black,regularFont8);
		}

		/// <summary>
		/// Bounds are parsed back from the displayed text. A value at or below min marks the min
		/// and value cells red, and a value at or above max marks the value and max cells red.
		/// Example: min 1.0, value 1.0, max 5.0 marks the first two cells. If all three are equal,
		/// all three cells turn red.
		/// </summary>
		private void tbUnknown_TableDraw(object sender, TableEventArgs e)
		{
			if(e.Row == -1) 
			{ //Head of table
				tbUnknown.setCellFormat(Brushes.White,Brushes.Black,boldFont9);
			} else if(e.Col == -1) 
			{ //Row number
				tbUnknown.setCellFormat(Brushes.Red,Brushes.White,boldFont9);
			} else 
			{
				double minVal = Convert.ToDouble(tbUnknown.Cont[e.Row][0]);
				double val = Convert.ToDouble(tbUnknown.Cont[e.Row][1]);
				double maxVal = Convert.ToDouble(tbUnknown.Cont[e.Row][2]);
				if(val <= minVal && (e.Col == 0 || e.Col == 1)) 
				{
					tbUnknown.setCellFormat(Brushes.White,Brushes.Red,regularFont9);
				} else if(val >= maxVal && (e.Col == 1 || e.Col == 2)) 
				{
					tbUnknown.setCellFormat(Brushes.White,Brushes.Red,regularFont9);
				}	else if(e.Col == 0 || e.Col == 2) 
				{
					tbUnknown.setCellFormat(Brushes.White,Brushes.Black,regularFont9);
				} else
					tbUnknown.setCellFormat(valueBrush,
						Brushes.Black,regularFont9);
			}
		}

		/// <summary>
		/// Rows map straight to trapList. Columns 1 to the trap's parameter count toggle
		/// param[col-1]; clicks on unused slots do nothing. Column 0 opens the trap editor.
		/// </summary>
		private void tbMaterial_TableClick(object sender, TableEventArgs e)
		{
			int col = e.Col;
			int row = e.Row;
			if(row >= 0)
			{
				TLdata.Trap tc = (TLdata.Trap)__composer.material.trapList[row];
				int m = tc.getNumParameters(); 
				if(col > 0 && col <= m) 
				{ //Toggling cont
					tc.param[col-1].isFixed = !tc.param[col-1].isFixed;
					__composer.IsModified = true;
					__composer.resetUnknowns();
					redrawTable();
					unknownTableRewrite();
				} else if(col == 0) 
				{ //edit
					editTrapDialog(row);
				}
			}
		}

		public void editTrapDialog(int trapNumber)
		{
			TrapDialog td = new TrapDialog();
			td.composer = __composer;
			td.isEditingMode = true;
			td.currTreatment = (TLdata.Treatment)__composer.treatmentList[__selectedPageNumber];
			td.currTrapIndex = trapNumber;
			td.Text = "Editing " + (trapNumber + 1) + "(th) Trap";
			if(td.ShowDialog() == DialogResult.OK) {
				__composer.IsModified = true;
				__composer.resetUnknowns();
				redrawAll();
			} else {
			}
			td.Dispose();
			td = null;
		}

		private void tbInstrument_TableClick(object sender, TableEventArgs e)
		{
			int col = e.Col;
			int row = e.Row;
			if(row >= 0) 
			{ //Content of Instrument table
				// Row 1 (acceptance) cannot be toggled from column 1. Columns 2 and up open a
				// dialog on a copy, and the copy is written back with setParameter only on OK.
				if(col == 1 && row != 1) 
				{
					__composer.instrument.paramArray[row].isFixed = !__composer.instrument.paramArray[row].isFixed;
					__composer.IsModified = true;
					__composer.resetUnknowns();
					redrawTable();
				}	else if(col > 1) 
				{ //editing 
					ParamDialog pd = new ParamDialog();
					pd.param = new TLftn.Parameter(__composer.instrument.paramArray[row]);
					pd.Text = "Editing : Instrument - " + __composer.instrument.paramArray[row].tag;
					if(pd.ShowDialog() == DialogResult.OK) 
					{
						__composer.IsModified = true;
						__composer.instrument.paramArray[row].setParameter(pd.param);
						__composer.resetUnknowns();
						redrawAll();
						unknownTableRewrite();
					}
					pd.Dispose();
				}
			}
		}

		/// <summary>
		/// Rebuilds the row-to-parameter mapping by counting entries in the same order as
		/// exposureTableRewrite. Example: with two exposures of two entries each, row 3 is exposure
		/// 1, entry 1. Column 0 and rows with no match do nothing.
		/// </summary>
		private void tbExposure_TableClick(object sender, TableEventArgs e)
		{
			int col = e.Col;
			int row = e.Row;
			int uWhichEC = 0;
			int uWhichTrap = 0;
			bool foundEC = false;
			if(col >= 1) 
			{
				int myCount = 0;
				for(int ij = 0; ij < __composer.exposureList.Count; ij++) 
				{
					TLftn.Exposure ec = (TLftn.Exposure)__composer.exposureList[ij];
					for(int jk = 0; jk < ec.n0List.Count; jk++) 
					{
						if(myCount++ == row) 
						{
							uWhichEC = ij;
							uWhichTrap = jk;
							foundEC = true;
							break;
						}
					}
					if(foundEC) break;
				}
				if(foundEC) 
				{
					TLftn.Parameter p = (TLftn.Parameter)((TLftn.Exposure)__composer.exposureList[uWhichEC]).n0List[uWhichTrap];
					//toggling
					if(col == 1) 
					{
						__composer.IsModified = true;
						p.isFixed = !p.isFixed;
						__composer.resetUnknowns();
						redrawTable();
					} else 
					{
						ParamDialog pd = new ParamDialog();
						pd.param = new TLftn.Parameter(p);
						pd.Text = "Edit Trap : " + (uWhichEC+1)+ "(th) Exposure, " + (uWhichTrap+1) + "(th) Trap";
						if(pd.ShowDialog() == DialogResult.OK) 
						{
							__composer.IsModified = true;
							p.setParameter(pd.param);
							__composer.resetUnknowns();
							redrawAll();
						}
						pd.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Any data cell opens the editor for that unknown. The edit goes to the underlying
		/// parameter, so its row in the material, exposure or instrument table changes too. A null
		/// parameter is ignored.
		/// </summary>
		private void tbUnknown_TableClick(object sender, TableEventArgs e)
		{
			int col = e.Col;
			int row = e.Row;
			if(row >= 0 && col >= 0) 
			{
				TLftn.Parameter p = __composer.getUnknownParameter(row);
				if(p != null) 
				{
					ParamDialog pd = new ParamDialog();
					pd.param = new TLftn.Parameter(p);
					pd.Text = "Editing : " + (row+1) + "th Unknown (" + p.tag + ")";
					if(pd.ShowDialog() == DialogResult.OK) 
					{
						__composer.IsModified = true;
						p.setParameter(pd.param);//copy
						__composer.resetUnknowns();
						redrawAll();
					}
					pd.Dispose();
				}
			}
		}


		private void lbAddTrap_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			addTrapDialog();
		}

		private void tcAllData_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// While no tab is selected this passes -1, which the setter ignores.
			selectedPageNumber = tcAllData.SelectedIndex;
		}


		protected virtual void OnUnknownsChange(System.EventArgs e) 
		{
			if(unknownsChangeHandler != null)
				unknownsChangeHandler(this,e);
		}

		protected virtual void OnSelectedPageNumberChange(System.EventArgs e) 
		{
			if(selectedPageNumberChangeHandler != null)
				selectedPageNumberChangeHandler(this,e);
		}


		protected virtual void OnGlowDataSaveChange(System.EventArgs e) 
		{
			if(glowDataSaveHandler != null)
				glowDataSaveHandler(this,e);
		}

		/// <summary>
		/// Hit-tests every tab header, since a right-click does not select a tab by itself. The
		/// treatment menu items read selectedPageNumber, so the clicked tab is selected here too.
		/// e.Location is relative to tcAllData, which sits at this control's origin, so it serves
		/// as the menu position on this control.
		/// </summary>
		private void tcAllData_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int tp = 0;
			bool onTheCurrentTab = false;
			if(e.Button == MouseButtons.Right) 
			{
				for(int i = 0; i < tcAllData.TabCount; i++) 
				{
					if(tcAllData.GetTabRect(i).Contains(e.Location)) 
					{
						cmsOnTreatmentTab.Show(this, e.Location);
						tp = i;
						onTheCurrentTab = true;
						break;
					}
				}
				if(onTheCurrentTab) 
				{
					tcAllData.SelectedIndex = tp;
					selectedPageNumber = tp;
				}
			}
		}

		private void tsmShowTreatmentinfo_Click(object sender, System.EventArgs e)
		{
			TLdata.Treatment tt = (TLdata.Treatment)__composer.treatmentList[selectedPageNumber];
			TreatmentInfoDialog tid = new TreatmentInfoDialog();
			tid.Text = "Data Set #" + (selectedPageNumber+1);
			tid.treatment = tt;
			tid.composer = __composer;
			if(tid.ShowDialog() == DialogResult.OK) allAdjust();
			tid.Dispose();
		}

		/// <summary>
		/// After removal, allAdjust rebuilds the tabs, and tcAllDataAdjust moves the selection to
		/// the last tab if the removed one was last.
		/// </summary>
		private void tsmRemoveTreatment_Click(object sender, System.EventArgs e)
		{
			string msg =" This Data Set will be removed\r\n\r\n  Are You Sure to remove it?   \r\n";
			msg += "  [There is no way to recover it!]";
			if(MessageBox.Show(msg,"Confirm - Remove Data Set",MessageBoxButtons.OKCancel) == DialogResult.Cancel) 
			{
			} else 
			{
				TLdata.Treatment targetTreatment = (TLdata.Treatment)__composer.treatmentList[selectedPageNumber];
				__composer.removeTreatment(targetTreatment);
				allAdjust();
			}
		}

		/// <summary>
		/// The glow data is picked by the glow-data page selected in the last right-clicked
		/// TreatmentUC, and the treatment by this control's selected page.
		/// </summary>
		private void tsmShowGlowDataInfo_Click(object sender, System.EventArgs e)
		{
			if (__editingTreatmentUC == null) return;
			TLftn.GlowData gData = (TLftn.GlowData) __editingTreatmentUC.treatment.dataList [__editingTreatmentUC.selectedPageNumber];
			TLdata.Treatment tt = (TLdata.Treatment)__composer.treatmentList[selectedPageNumber];
			GlowDataInfoDialog gid = new GlowDataInfoDialog();
			gid.Text = "Data Set #" + (selectedPageNumber+1) + " - Glow Data #" + (__editingTreatmentUC.selectedPageNumber + 1); 
			gid.glowData = gData;
			gid.treatment = tt;
			gid.composer = __composer;
			if(gid.ShowDialog() == DialogResult.OK) allAdjust();
			gid.Dispose();
		}

		private void tsmRemoveGlowData_Click(object sender, System.EventArgs e)
		{
			if (__editingTreatmentUC == null) return;
			string msg =" This Glow Data will be removed\r\n\r\n  Are You Sure to remove it?   \r\n";
			msg += "  [There are no way to recover it!]";
			if(MessageBox.Show(msg,"Confirm - Remove Glow Data",MessageBoxButtons.OKCancel) == DialogResult.Cancel) 
			{}
			else 
			{
				TLftn.GlowData targetData = (TLftn.GlowData) __editingTreatmentUC.treatment.dataList [__editingTreatmentUC.selectedPageNumber];
				__composer.removeData(targetData);
				allAdjust();
			}
		}

		/// <summary>
		/// Only raises GlowDataSave; the subscriber does the saving.
		/// </summary>
		private void tsmSaveGlowData_Click(object sender, System.EventArgs e)
		{
			OnGlowDataSaveChange(new System.EventArgs());
		}

		/// <summary>
		/// The fonts and brushes created in the field initializers belong to this control and are
		/// released only on an explicit dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			if(disposing)
			{
				boldFont10.Dispose(); boldFont9.Dispose(); regularFont9.Dispose(); regularFont8.Dispose();
				rowNumberBrush.Dispose(); valueBrush.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The table positions and heights set here are replaced by redrawTable. The panel is
		/// anchored top, bottom and right, so the tables stay at the right edge while the tab
		/// control stretches.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tcAllData = new System.Windows.Forms.TabControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tbUnknown = new Table();
			this.tbInstrument = new Table();
			this.tbExposure = new Table();
			this.tbMaterial = new Table();
			this.lbExp = new System.Windows.Forms.Label();
			this.lbGlobal = new System.Windows.Forms.Label();
			this.lbUnknown = new System.Windows.Forms.Label();
			this.lbAddTrap = new System.Windows.Forms.LinkLabel();
			this.lbMaterial = new System.Windows.Forms.Label();
			this.cmsOnTreatmentTab = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmShowTreatmentinfo = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmRemoveTreatment = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsOnGlowDataTab = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmSaveGlowData = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmShowGlowDataInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmRemoveGlowData = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1.SuspendLayout();
			this.cmsOnTreatmentTab.SuspendLayout();
			this.cmsOnGlowDataTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcAllData
			// 
			this.tcAllData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tcAllData.Location = new System.Drawing.Point(0, 0);
			this.tcAllData.Name = "tcAllData";
			this.tcAllData.SelectedIndex = 0;
			this.tcAllData.Size = new System.Drawing.Size(410, 416);
			this.tcAllData.TabIndex = 0;
			this.tcAllData.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tcAllData_MouseUp);
			this.tcAllData.SelectedIndexChanged += new System.EventHandler(this.tcAllData_SelectedIndexChanged);
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.AutoScroll = true;
			this.panel1.Controls.Add(this.tbUnknown);
			this.panel1.Controls.Add(this.tbInstrument);
			this.panel1.Controls.Add(this.tbExposure);
			this.panel1.Controls.Add(this.tbMaterial);
			this.panel1.Controls.Add(this.lbExp);
			this.panel1.Controls.Add(this.lbGlobal);
			this.panel1.Controls.Add(this.lbUnknown);
			this.panel1.Controls.Add(this.lbAddTrap);
			this.panel1.Controls.Add(this.lbMaterial);
			this.panel1.Location = new System.Drawing.Point(416, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(360, 416);
			this.panel1.TabIndex = 1;
			// 
			// tbUnknown
			// 
			this.tbUnknown.Cols = 3;
			this.tbUnknown.ColWidth = null;
			this.tbUnknown.Cont = null;
			this.tbUnknown.Head = null;
			this.tbUnknown.Location = new System.Drawing.Point(0, 280);
			this.tbUnknown.Name = "tbUnknown";
			this.tbUnknown.Rows = 3;
			this.tbUnknown.Size = new System.Drawing.Size(330, 128);
			this.tbUnknown.TabIndex = 4;
			this.tbUnknown.TableClick += new Table.TableClickHandler(this.tbUnknown_TableClick);
			this.tbUnknown.TableDraw += new Table.TableDrawHandler(this.tbUnknown_TableDraw);
			// 
			// tbInstrument
			// 
			this.tbInstrument.Cols = 3;
			this.tbInstrument.ColWidth = null;
			this.tbInstrument.Cont = null;
			this.tbInstrument.Head = null;
			this.tbInstrument.Location = new System.Drawing.Point(0, 208);
			this.tbInstrument.Name = "tbInstrument";
			this.tbInstrument.Rows = 3;
			this.tbInstrument.Size = new System.Drawing.Size(330, 40);
			this.tbInstrument.TabIndex = 2;
			this.tbInstrument.TableClick += new Table.TableClickHandler(this.tbInstrument_TableClick);
			this.tbInstrument.TableDraw += new Table.TableDrawHandler(this.tbInstrument_TableDraw);
			// 
			// tbExposure
			// 
			this.tbExposure.Cols = 3;
			this.tbExposure.ColWidth = null;
			this.tbExposure.Cont = null;
			this.tbExposure.Head = null;
			this.tbExposure.Location = new System.Drawing.Point(0, 120);
			this.tbExposure.Name = "tbExposure";
			this.tbExposure.Rows = 3;
			this.tbExposure.Size = new System.Drawing.Size(330, 56);
			this.tbExposure.TabIndex = 3;
			this.tbExposure.TableClick += new Table.TableClickHandler(this.tbExposure_TableClick);
			this.tbExposure.TableDraw += new Table.TableDrawHandler(this.tbExposure_TableDraw);
			// 
			// tbMaterial
			// 
			this.tbMaterial.Cols = 3;
			this.tbMaterial.ColWidth = null;
			this.tbMaterial.Cont = null;
			this.tbMaterial.Head = null;
			this.tbMaterial.Location = new System.Drawing.Point(0, 40);
			this.tbMaterial.Name = "tbMaterial";
			this.tbMaterial.Rows = 3;
			this.tbMaterial.Size = new System.Drawing.Size(330, 40);
			this.tbMaterial.TabIndex = 1;
			this.tbMaterial.TableClick += new Table.TableClickHandler(this.tbMaterial_TableClick);
			this.tbMaterial.TableDraw += new Table.TableDrawHandler(this.tbMaterial_TableDraw);
			// 
			// lbExp
			// 
			this.lbExp.AutoSize = true;
			this.lbExp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.lbExp.ForeColor = System.Drawing.Color.Purple;
			this.lbExp.Location = new System.Drawing.Point(5, 96);
			this.lbExp.Name = "lbExp";
			this.lbExp.Size = new System.Drawing.Size(103, 16);
			this.lbExp.TabIndex = 12;
			this.lbExp.Text = "Exposure (n0)";
			// 
			// lbGlobal
			// 
			this.lbGlobal.AutoSize = true;
			this.lbGlobal.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.lbGlobal.ForeColor = System.Drawing.Color.Purple;
			this.lbGlobal.Location = new System.Drawing.Point(5, 184);
			this.lbGlobal.Name = "lbGlobal";
			this.lbGlobal.Size = new System.Drawing.Size(337, 16);
			this.lbGlobal.TabIndex = 11;
			this.lbGlobal.Text = "Instrument (Noise, Acceptance, Back Radiation)";
			// 
			// lbUnknown
			// 
			this.lbUnknown.AutoSize = true;
			this.lbUnknown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.lbUnknown.ForeColor = System.Drawing.Color.Purple;
			this.lbUnknown.Location = new System.Drawing.Point(5, 256);
			this.lbUnknown.Name = "lbUnknown";
			this.lbUnknown.Size = new System.Drawing.Size(174, 16);
			this.lbUnknown.TabIndex = 10;
			this.lbUnknown.Text = "Unknown Parameter List";
			// 
			// lbAddTrap
			// 
			this.lbAddTrap.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbAddTrap.Location = new System.Drawing.Point(273, 16);
			this.lbAddTrap.Name = "lbAddTrap";
			this.lbAddTrap.Size = new System.Drawing.Size(64, 16);
			this.lbAddTrap.TabIndex = 9;
			this.lbAddTrap.TabStop = true;
			this.lbAddTrap.Text = "Add Trap";
			this.lbAddTrap.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbAddTrap_LinkClicked);
			// 
			// lbMaterial
			// 
			this.lbMaterial.AutoSize = true;
			this.lbMaterial.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.lbMaterial.ForeColor = System.Drawing.Color.Purple;
			this.lbMaterial.Location = new System.Drawing.Point(5, 16);
			this.lbMaterial.Name = "lbMaterial";
			this.lbMaterial.Size = new System.Drawing.Size(191, 16);
			this.lbMaterial.TabIndex = 7;
			this.lbMaterial.Text = "Material (Trap Information)";
			// 
			// cmsOnTreatmentTab
			// 
			this.cmsOnTreatmentTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmShowTreatmentinfo,
				this.tsmRemoveTreatment});
			this.cmsOnTreatmentTab.Name = "cmsOnTreatmentTab";
			this.cmsOnTreatmentTab.ShowImageMargin = false;
			this.cmsOnTreatmentTab.Size = new System.Drawing.Size(190, 48);
			// 
			// tsmShowTreatmentinfo
			// 
			this.tsmShowTreatmentinfo.Name = "tsmShowTreatmentinfo";
			this.tsmShowTreatmentinfo.Size = new System.Drawing.Size(189, 22);
			this.tsmShowTreatmentinfo.Text = "Edit Data Set Information";
			this.tsmShowTreatmentinfo.Click += new System.EventHandler(this.tsmShowTreatmentinfo_Click);
			// 
			// tsmRemoveTreatment
			// 
			this.tsmRemoveTreatment.Name = "tsmRemoveTreatment";
			this.tsmRemoveTreatment.Size = new System.Drawing.Size(189, 22);
			this.tsmRemoveTreatment.Text = "Remove Data Set";
			this.tsmRemoveTreatment.Click += new System.EventHandler(this.tsmRemoveTreatment_Click);
			// 
			// cmsOnGlowDataTab
			// 
			this.cmsOnGlowDataTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmSaveGlowData,
				this.tsmShowGlowDataInfo,
				this.tsmRemoveGlowData});
			this.cmsOnGlowDataTab.Name = "cmsOnGlowDataTab";
			this.cmsOnGlowDataTab.ShowImageMargin = false;
			this.cmsOnGlowDataTab.Size = new System.Drawing.Size(201, 92);
			// 
			// tsmSaveGlowData
			// 
			this.tsmSaveGlowData.Name = "tsmSaveGlowData";
			this.tsmSaveGlowData.Size = new System.Drawing.Size(200, 22);
			this.tsmSaveGlowData.Text = "Save Glow Data...";
			this.tsmSaveGlowData.Click += new System.EventHandler(this.tsmSaveGlowData_Click);
			// 
			// tsmShowGlowDataInfo
			// 
			this.tsmShowGlowDataInfo.Name = "tsmShowGlowDataInfo";
			this.tsmShowGlowDataInfo.Size = new System.Drawing.Size(200, 22);
			this.tsmShowGlowDataInfo.Text = "Edit Glow Data Information";
			this.tsmShowGlowDataInfo.Click += new System.EventHandler(this.tsmShowGlowDataInfo_Click);
			// 
			// tsmRemoveGlowData
			// 
			this.tsmRemoveGlowData.Name = "tsmRemoveGlowData";
			this.tsmRemoveGlowData.Size = new System.Drawing.Size(200, 22);
			this.tsmRemoveGlowData.Text = "Remove Glow Data";
			this.tsmRemoveGlowData.Click += new System.EventHandler(this.tsmRemoveGlowData_Click);
			// 
			// ComposerUC
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tcAllData);
			this.Name = "ComposerUC";
			this.Size = new System.Drawing.Size(776, 440);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.cmsOnTreatmentTab.ResumeLayout(false);
			this.cmsOnGlowDataTab.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

/*
 * Adds or edits one trap of the treatment's material, shown with sliders and a live graph. The
 * caller sets currTreatment, composer, currTrapIndex and isEditingMode first. In edit mode, Load
 * takes the trap and its n0 Parameter and backs them up, along with this trap's n0 entry from
 * every exposure. In add mode, no trap exists until a kinetic model is picked, and then
 * composer.addTrap inserts one. Slider changes write straight into the live trap and n0 objects
 * and replot. Revert, or closing without OK, restores the backups or removes the added trap
 * through revertAll.
 */
namespace TLuserCtrl
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using TLdata;
	using TLftn;
	
	public class TrapDialog : System.Windows.Forms.Form
	{
		private TLgraph.Graph2D gdGraph;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btRevert;
		private System.Windows.Forms.Button btRemove;
		private System.Windows.Forms.Panel plValueUC;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbKineticModel;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		public Treatment currTreatment;
		public Composer composer;
		/// <summary>
		/// Position of the trap in the material's trapList and in each exposure's n0List.
		/// </summary>
		public int currTrapIndex;
		public bool isEditingMode;
		private Trap editingTrap;
		/// <summary>
		/// n0 of this trap in the current treatment's exposure; slider 0 edits it.
		/// </summary>
		private Parameter editingExp;
		private Parameter n0Backup;
		private Trap trapBackup;
		/// <summary>
		/// This trap's n0 entry from each exposure, kept so that a removed trap can be inserted
		/// again with them.
		/// </summary>
		private ArrayList trap_n0ListBackup;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		
		public TrapDialog()
		{
			InitializeComponent();
			
			cbKineticModel.Items.AddRange(new object[] {
			                                           	Trap.getKineticModelStr(KineticModel.O1K),
			                                           	Trap.getKineticModelStr(KineticModel.O2K),
			                                           	Trap.getKineticModelStr(KineticModel.GOK),
			                                           	Trap.getKineticModelStr(KineticModel.GA),
			                                           	Trap.getKineticModelStr(KineticModel.FI)
			                                           });
		}
		
		
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.btRevert = new System.Windows.Forms.Button();
			this.btRemove = new System.Windows.Forms.Button();
			this.plValueUC = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.cbKineticModel = new System.Windows.Forms.ComboBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.gdGraph = new TLgraph.Graph2D();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btRevert);
			this.panel1.Controls.Add(this.btRemove);
			this.panel1.Controls.Add(this.plValueUC);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.cbKineticModel);
			this.panel1.Controls.Add(this.btCancel);
			this.panel1.Controls.Add(this.btOK);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 354);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(497, 232);
			this.panel1.TabIndex = 2;
			// 
			// btRevert
			// 
			this.btRevert.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btRevert.Location = new System.Drawing.Point(126, 200);
			this.btRevert.Name = "btRevert";
			this.btRevert.Size = new System.Drawing.Size(80, 24);
			this.btRevert.TabIndex = 19;
			this.btRevert.Text = "&Revert";
			this.btRevert.Click += new System.EventHandler(this.btRevert_Click);
			// 
			// btRemove
			// 
			this.btRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btRemove.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(192)));
			this.btRemove.Location = new System.Drawing.Point(6, 200);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(112, 24);
			this.btRemove.TabIndex = 18;
			this.btRemove.Text = "Remove Trap";
			this.btRemove.UseVisualStyleBackColor = false;
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// plValueUC
			// 
			this.plValueUC.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.plValueUC.AutoScroll = true;
			this.plValueUC.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.plValueUC.Location = new System.Drawing.Point(2, 32);
			this.plValueUC.Name = "plValueUC";
			this.plValueUC.Size = new System.Drawing.Size(495, 160);
			this.plValueUC.TabIndex = 17;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(150, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 16;
			this.label1.Text = "Approximation Method";
			// 
			// cbKineticModel
			// 
			this.cbKineticModel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbKineticModel.Location = new System.Drawing.Point(294, 8);
			this.cbKineticModel.Name = "cbKineticModel";
			this.cbKineticModel.Size = new System.Drawing.Size(191, 20);
			this.cbKineticModel.TabIndex = 15;
			this.cbKineticModel.Text = "choose Kinetic Model";
			this.cbKineticModel.SelectedIndexChanged += new System.EventHandler(this.cbKineticModel_SelectedIndexChanged);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(382, 200);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(96, 24);
			this.btCancel.TabIndex = 14;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(270, 200);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(104, 24);
			this.btOK.TabIndex = 13;
			this.btOK.Text = "&Ok";
			// 
			// gdGraph
			// 
			this.gdGraph.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			    			| System.Windows.Forms.AnchorStyles.Right;
			this.gdGraph.DataBackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.gdGraph.Location = new System.Drawing.Point(0, 0);
			this.gdGraph.Name = "gdGraph";
			this.gdGraph.Size = new System.Drawing.Size(499, 370);
			this.gdGraph.TabIndex = 1;
			// 
			// TrapDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(497, 586);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.gdGraph);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(505, 620);
			this.Name = "TrapDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Trap Edit";
			this.Load += new System.EventHandler(this.TrapDialog_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TrapDialog_FormClosed);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Set by Remove and cleared by revertAll, which then inserts the trap again instead of
		/// restoring it in place.
		/// </summary>
		private bool isDeleted = false;		
		
		private void TrapDialog_Load(object sender, System.EventArgs e)
		{	
			if(isEditingMode)
			{
				editingTrap = (Trap)currTreatment.material.trapList[currTrapIndex];
				editingExp = (Parameter)currTreatment.exposure.n0List[currTrapIndex];
				// Both backups are copied before any edit can reach the live objects.
				n0Backup = new Parameter(editingExp);
				trapBackup = new Trap(editingTrap);
				
				trap_n0ListBackup = new ArrayList();
				ArrayList exposureList = composer.exposureList;

				for(int exp = 0; exp < exposureList.Count; exp++)
					trap_n0ListBackup.Add(((Exposure)exposureList[exp]).n0List[currTrapIndex]);
			}
			else
			{
				// In add mode the Remove button stays disabled for the dialog's whole life.
				btRemove.Enabled = false;
			}
			
			// dynamic interface
			currTreatment.FillTrapIndex = currTrapIndex;
			
			plotGraph();
			
			// Eight slots, so n0 plus at most seven trap parameters can be shown.
			vsArray = new ValueUC[8];
			adjustValueSlider();
		}
		
		private int numParameter = 0;
		private bool isCbKineticModelEvent = true;
		
		private void adjustValueSlider()
		{
			// Rebuilds the sliders from editingTrap; with no trap the panel stays empty and the
			// combo box is enabled only in add mode.
			plValueUC.Controls.Clear();
			
			for(int i = 0; i < 8; i++)
				if(vsArray[i] != null) 
				{
					vsArray[i].Dispose();
				}
			
			cbKineticModel.Enabled = false;
			if(editingTrap != null)
			{
				cbKineticModel.Enabled = true;
				// Suppresses the FI m0 initialisation while the combo box is only being synced to
				// the trap's current model.
				isCbKineticModelEvent = false;
				cbKineticModel.SelectedItem = Trap.getKineticModelStr(editingTrap.kineticModel);
				isCbKineticModelEvent = true;
				
				// A trap with five parameters gives six sliders, at y = 12, 42, …, 162.
				numParameter = editingTrap.getNumParameters() + 1;
				for(int i = 0; i < numParameter; i++) // include n(0)
				{
					vsArray[i] = new ValueUC();
					vsArray[i].Location = new System.Drawing.Point(8, 12+30*i);
					vsArray[i].Size = new System.Drawing.Size(465, 25);
					vsArray[i].TabIndex = 1+i;
					vsArray[i].MinValChange +=new ValueUC.MinValChangeHandler(vsArray_MinValChange);
					vsArray[i].ValChange +=new ValueUC.ValChangeHandler(vsArray_ValChange);
					vsArray[i].MaxValChange +=new ValueUC.MaxValChangeHandler(vsArray_MaxValChange);
					
					plValueUC.Controls.AddRange(new System.Windows.Forms.Control[] {
					vsArray[i]});
				}
				// Slider 0 maps to n0, and slider i maps to param[i-1].
				vsArray[0].setParameter(editingExp);  
				for(int i = 1; i < numParameter; i++)
				{
					vsArray[i].setParameter(editingTrap.param[i-1]);  
				}
			}

			if(!isEditingMode)	cbKineticModel.Enabled = true;
		}
		
		private void vsArray_ValChange(object sender, ValChangeEventArgs e)
		{
			double val = e.Val;
			int i = which_vsArray(sender);
			if(i == 0)
			{
				editingExp.val = val;
			}
			else
			{
				editingTrap.param[i-1].val = val;
			}
			plotGraph();
		}
		/// <summary>
		/// Changing a minimum or maximum does not replot; only value changes do.
		/// </summary>
		private void vsArray_MinValChange(object sender, ValChangeEventArgs e)
		{
			double minVal = e.Val;
			int i = which_vsArray(sender);
			if(i == 0)
			{
				editingExp.minVal = minVal;
			}
			else
			{
				editingTrap.param[i-1].minVal = minVal;
			}
		}
		private void vsArray_MaxValChange(object sender, ValChangeEventArgs e)
		{
			double maxVal = e.Val;
			int i = which_vsArray(sender);
			if(i == 0)
			{
				editingExp.maxVal = maxVal;
			}	
			else
			{
				editingTrap.param[i-1].maxVal = maxVal;
			}
		}
		
		private int which_vsArray(object sender)
		{
			// check which ValueUC is sender
			for(int i = 0; i < vsArray.Length; i++)
			{	
				if(vsArray[i].Equals(sender))return i;
			}
			return -1;
		}
		private ValueUC[] vsArray;
		
		private void cbKineticModel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(editingTrap != null)
			{
				// Choosing the trap's current model, as adjustValueSlider does when it syncs the
				// box, returns before anything changes.
				if(cbKineticModel.SelectedItem == (object)Trap.getKineticModelStr(editingTrap.kineticModel))return;

				editingTrap.changeKineticModel(Trap.getKineticModel((string)cbKineticModel.SelectedItem));
				
				if(cbKineticModel.SelectedItem == (object)Trap.getKineticModelStr(KineticModel.FI))
				{
					if(isCbKineticModelEvent)
					{
						// When the user switches to FI, the sixth parameter is seeded from the
						// trap's n0 and tagged m0.
						editingTrap.param[5].setParameter(editingExp);
						editingTrap.param[5].tag = "m0";
					}
				}
			}
			else
			{
				// The first pick in add mode creates the trap with a default n0 for each exposure
				// and inserts it at currTrapIndex. editingExp is then read back from the current
				// exposure.
				editingTrap = new Trap(Trap.getKineticModel((string)cbKineticModel.SelectedItem));
				ArrayList n0List = new ArrayList();
				for(int exp = 0; exp < composer.exposureList.Count; exp ++)
				{
					Parameter defaultParameter = Exposure.getDefaultExpParameter();
					n0List.Add(defaultParameter);
				}
				composer.addTrap(currTrapIndex, editingTrap, n0List);
				editingExp = (Parameter)currTreatment.exposure.n0List[currTrapIndex];
			}
			
			// The function list is rebuilt whenever the trap set or its model changes, before the
			// sliders and graph are refreshed.
			currTreatment.createFunctionList();
			adjustValueSlider();
			plotGraph();
		}
		
		private void plotGraph()
		{
			if(currTreatment != null)
			{
				currTreatment.adjustFunctionList();
				currTreatment.setGraph(gdGraph);
				gdGraph.Invalidate();
			}
		}
		
		private void btRemove_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("Are you sure to remove "+ (currTrapIndex+1)+"(th) trap? \n\n If remove trap, The trap imformation can not recover", "Alert - Remove Trap", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
			{
				// The removal takes effect at once; only Revert or closing without OK brings the
				// trap back.
				composer.removeTrap(currTrapIndex);
				isDeleted = true;
				
				btRemove.Enabled = false;
				editingTrap = null;
				currTreatment.createFunctionList();
				adjustValueSlider();
				plotGraph();
			}
		}
		
		private void btRevert_Click(object sender, System.EventArgs e)
		{
			revertAll();
			adjustValueSlider();
			plotGraph();
		}
		
		/// <summary>
		/// Edit mode: a removed trap is inserted again from the backups, otherwise the trap and n0
		/// are reset in place. Add mode: any trap created here is removed.
		/// </summary>
		private void revertAll()
		{
			if(isEditingMode)
			{
				if(isDeleted)
				{
					isDeleted = false;
					btRemove.Enabled = true;
					editingTrap = new Trap(trapBackup);
					// Undoes a removal by re-inserting the backed-up trap with the original n0
					// objects, the edited one set back to its backup.
					editingExp.setParameter(n0Backup);
					composer.addTrap(currTrapIndex, editingTrap, trap_n0ListBackup);
				}
				else
				{
					editingExp.setParameter(n0Backup);
					editingTrap.setTrap(trapBackup);
				}
			}
			else
			{
				if(editingTrap != null)
				{
					composer.removeTrap(currTrapIndex);
					editingTrap = null;
				}
			}
			currTreatment.createFunctionList();
		}
	
		private void TrapDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			currTreatment.FillTrapIndex = -1;
			
			// Cancel or closing the window undoes everything; after OK all edits stay, including a
			// removal.
			if (DialogResult != DialogResult.OK)
				revertAll();
		}
	}
}

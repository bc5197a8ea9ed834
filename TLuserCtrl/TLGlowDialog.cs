/*
 * Confirms loading one glow data set: it picks an existing exposure or a new one, lets the user
 * edit exposure descriptions, and for linear heating edits the temperature protocol, while
 * plotting the data. The caller sets glowData, composer, tempProtocol and isDefinedBeta before
 * showing the form, because Load reads all of them. Edits go to descriptionStr and to a private
 * copy of the protocol. Only btOK_Click writes them back, into the exposures' tags, the caller's
 * tempProtocol and glowData.Tag, and it leaves the chosen or newly built Exposure in exposure.
 */
namespace TLuserCtrl
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	using TLdata;
	using TLftn;
	
	public class TLGlowDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbGlowDescription;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox tbExpDescription;
		private System.Windows.Forms.Panel pnTempProtocol;
		private System.Windows.Forms.Label lbBetaHint;
		private System.Windows.Forms.TextBox tbTempEnd;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbTempStart;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox cbFixedRange;
		private System.Windows.Forms.TextBox tbBeta;
		private System.Windows.Forms.Label lbBeta;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ListBox lbExposure;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private TLgraph.Graph2D gdGraph;
		
		public GlowData glowData;
		public Composer composer;
		
		public Exposure exposure;
		public TempProtocol tempProtocol;
		public bool isDefinedBeta;
		
		/// <summary>
		/// Index into both lbExposure and descriptionStr; a value equal to the exposure count means
		/// the new-exposure entry.
		/// </summary>
		private int selectedIndex;
		/// <summary>
		/// One text per existing exposure plus a last slot for the new exposure, which starts as
		/// the "Enter Description" placeholder.
		/// </summary>
		private string[] descriptionStr;
		/// <summary>
		/// Set by any leave of the description box, even without an edit, and then OK rewrites
		/// every exposure tag from descriptionStr.
		/// </summary>
		private bool isDescriptionChanged = false;
		
		/// <summary>
		/// Working copy, so Cancel leaves the caller's tempProtocol untouched.
		/// </summary>
		private TempProtocol editingTempProtocol;
		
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
		
		public TLGlowDialog()
		{
			InitializeComponent();
		}
		
		
		private void InitializeComponent()
		{
			this.tbGlowDescription = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.tbExpDescription = new System.Windows.Forms.TextBox();
			this.pnTempProtocol = new System.Windows.Forms.Panel();
			this.lbBetaHint = new System.Windows.Forms.Label();
			this.tbTempEnd = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbTempStart = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbFixedRange = new System.Windows.Forms.CheckBox();
			this.tbBeta = new System.Windows.Forms.TextBox();
			this.lbBeta = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lbExposure = new System.Windows.Forms.ListBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.gdGraph = new TLgraph.Graph2D();
			this.pnTempProtocol.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbGlowDescription
			// 
			this.tbGlowDescription.Location = new System.Drawing.Point(388, 26);
			this.tbGlowDescription.Name = "tbGlowDescription";
			this.tbGlowDescription.Size = new System.Drawing.Size(218, 21);
			this.tbGlowDescription.TabIndex = 23;
			this.tbGlowDescription.Text = "";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(388, 10);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(173, 12);
			this.label6.TabIndex = 22;
			this.label6.Text = "Description of This Glow Data";
			// 
			// tbExpDescription
			// 
			this.tbExpDescription.Location = new System.Drawing.Point(388, 162);
			this.tbExpDescription.Multiline = true;
			this.tbExpDescription.Name = "tbExpDescription";
			this.tbExpDescription.Size = new System.Drawing.Size(218, 51);
			this.tbExpDescription.TabIndex = 21;
			this.tbExpDescription.Text = "";
			this.tbExpDescription.Leave += new System.EventHandler(this.tbExpDescription_Leave);
			// 
			// pnTempProtocol
			// 
			this.pnTempProtocol.Controls.Add(this.lbBetaHint);
			this.pnTempProtocol.Controls.Add(this.tbTempEnd);
			this.pnTempProtocol.Controls.Add(this.label4);
			this.pnTempProtocol.Controls.Add(this.tbTempStart);
			this.pnTempProtocol.Controls.Add(this.label3);
			this.pnTempProtocol.Controls.Add(this.cbFixedRange);
			this.pnTempProtocol.Controls.Add(this.tbBeta);
			this.pnTempProtocol.Controls.Add(this.lbBeta);
			this.pnTempProtocol.Location = new System.Drawing.Point(388, 219);
			this.pnTempProtocol.Name = "pnTempProtocol";
			this.pnTempProtocol.Size = new System.Drawing.Size(218, 130);
			this.pnTempProtocol.TabIndex = 24;
			// 
			// lbBetaHint
			// 
			this.lbBetaHint.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(129)));
			this.lbBetaHint.ForeColor = System.Drawing.Color.Red;
			this.lbBetaHint.Location = new System.Drawing.Point(8, 16);
			this.lbBetaHint.Name = "lbBetaHint";
			this.lbBetaHint.Size = new System.Drawing.Size(200, 25);
			this.lbBetaHint.TabIndex = 16;
			this.lbBetaHint.Text = "Heating Rate is Not Defined. Enter the Value.";
			// 
			// tbTempEnd
			// 
			this.tbTempEnd.Location = new System.Drawing.Point(164, 104);
			this.tbTempEnd.Name = "tbTempEnd";
			this.tbTempEnd.Size = new System.Drawing.Size(40, 21);
			this.tbTempEnd.TabIndex = 15;
			this.tbTempEnd.Text = "textBox3";
			this.tbTempEnd.Leave += new System.EventHandler(this.tbTempEnd_Leave);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(132, 112);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 16);
			this.label4.TabIndex = 14;
			this.label4.Text = "To";
			// 
			// tbTempStart
			// 
			this.tbTempStart.Location = new System.Drawing.Point(56, 104);
			this.tbTempStart.Name = "tbTempStart";
			this.tbTempStart.Size = new System.Drawing.Size(40, 21);
			this.tbTempStart.TabIndex = 13;
			this.tbTempStart.Text = "tbTempStart";
			this.tbTempStart.Leave += new System.EventHandler(this.tbTempStart_Leave);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 15);
			this.label3.TabIndex = 12;
			this.label3.Text = "From";
			// 
			// cbFixedRange
			// 
			this.cbFixedRange.Location = new System.Drawing.Point(8, 80);
			this.cbFixedRange.Name = "cbFixedRange";
			this.cbFixedRange.Size = new System.Drawing.Size(200, 25);
			this.cbFixedRange.TabIndex = 11;
			this.cbFixedRange.Text = "Use Fixed Temperature Range";
			this.cbFixedRange.CheckedChanged += new System.EventHandler(this.cbFixedRange_CheckedChanged);
			// 
			// tbBeta
			// 
			this.tbBeta.Location = new System.Drawing.Point(144, 48);
			this.tbBeta.Name = "tbBeta";
			this.tbBeta.Size = new System.Drawing.Size(64, 21);
			this.tbBeta.TabIndex = 10;
			this.tbBeta.Text = "tbBeta";
			this.tbBeta.Leave += new System.EventHandler(this.tbBeta_Leave);
			// 
			// lbBeta
			// 
			this.lbBeta.Location = new System.Drawing.Point(8, 54);
			this.lbBeta.Name = "lbBeta";
			this.lbBeta.Size = new System.Drawing.Size(128, 16);
			this.lbBeta.TabIndex = 9;
			this.lbBeta.Text = "Heating Rate(K/sec)";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(388, 58);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(203, 12);
			this.label1.TabIndex = 16;
			this.label1.Text = "Choose Exposure in Following List";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(388, 146);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(176, 16);
			this.label5.TabIndex = 20;
			this.label5.Text = "Edit Exposure Description";
			// 
			// lbExposure
			// 
			this.lbExposure.ItemHeight = 12;
			this.lbExposure.Location = new System.Drawing.Point(388, 74);
			this.lbExposure.Name = "lbExposure";
			this.lbExposure.Size = new System.Drawing.Size(218, 64);
			this.lbExposure.TabIndex = 17;
			this.lbExposure.SelectedIndexChanged += new System.EventHandler(this.lbExposure_SelectedIndexChanged);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(514, 355);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(85, 24);
			this.btCancel.TabIndex = 19;
			this.btCancel.Text = "Cancel";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(411, 355);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(85, 24);
			this.btOK.TabIndex = 18;
			this.btOK.Text = "&Ok";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// gdGraph
			// 
			this.gdGraph.DataBackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.gdGraph.Dock = System.Windows.Forms.DockStyle.Left;
			this.gdGraph.Location = new System.Drawing.Point(0, 0);
			this.gdGraph.Name = "gdGraph";
			this.gdGraph.Size = new System.Drawing.Size(384, 387);
			this.gdGraph.TabIndex = 25;
			// 
			// TLGlowDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(610, 387);
			this.Controls.Add(this.gdGraph);
			this.Controls.Add(this.tbGlowDescription);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.tbExpDescription);
			this.Controls.Add(this.pnTempProtocol);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.lbExposure);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TLGlowDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Glow Data - Are you sure to load following data?";
			this.Load += new System.EventHandler(this.TLGlowDialog_Load);
			this.pnTempProtocol.ResumeLayout(false);
			this.pnTempProtocol.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion
		////////////////////////////////////////////////////////////////////////
		private void TLGlowDialog_Load(object sender, System.EventArgs e)
		{
			// With two exposures the list gets three items: indices 0 and 1 are existing exposures
			// and index 2 is the new one, which is selected first.
			int NO_EXP = composer.exposureList.Count;
			object[] obj = new object[NO_EXP + 1];
			descriptionStr = new string[NO_EXP + 1];
			
			for (int exp = 0; exp < NO_EXP; exp++)
			{
				string str = "";
				// Lists every treatment that holds this exposure; for example, one used by
				// treatments 1 and 3 gives "Data Set 1 Data Set 3 ".
				for (int i = 0; i < composer.treatmentList.Count; i++)
					if (composer.exposureList[exp] == ((Treatment)composer.treatmentList[i]).exposure)
						str = str + "Data Set " + (i+1) + " ";
				descriptionStr[exp] = ((Exposure)composer.exposureList[exp]).tag;
				obj[exp] = "#" + (exp+1) + " : " + str + " - " + descriptionStr[exp];
			}

			obj[NO_EXP] = "Introduce New Exposure Condition";
			descriptionStr[NO_EXP] = "Enter Description";

			lbExposure.Items.AddRange(obj);
			// Selecting the item raises SelectedIndexChanged, which puts the placeholder into
			// tbExpDescription in red.
			lbExposure.SelectedIndex = NO_EXP;
			selectedIndex = NO_EXP;
			
			// TempComponent
			editingTempProtocol = new TempProtocol(tempProtocol); 
			
			tbGlowDescription.Text = glowData.Tag;
			if( glowData.getTempData().getHeatingMethod() == HeatingMethod.Linear)
			{
				// A beta from the data is shown read-only; otherwise the protocol's beta is
				// offered as a default and highlighted in red.
				if (isDefinedBeta)
				{
					lbBetaHint.Visible = false;

					tbBeta.Text = ""+ glowData.getTempData().getBeta();
					tbBeta.ReadOnly =true;
				}
				else
				{
					tbBeta.Text = ""+ editingTempProtocol.beta;

					tbBeta.Font = new Font("Gulim", 9, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(129)));
					tbBeta.ForeColor = Color.Red;
					lbBeta.ForeColor = Color.Red;
				}

				tbTempStart.Text = ""+editingTempProtocol.tempStart;				
				tbTempEnd.Text = ""+editingTempProtocol.tempEnd;

				cbFixedRange.Checked = editingTempProtocol.isFixedRange;
				// Called directly because CheckedChanged fires only on a change, and the range
				// boxes still need their ReadOnly state set.
				cbFixedRange_CheckedChanged(this, null);
			}
			else
			{
				// For other heating methods the panel is hidden, and OK copies back the protocol
				// unchanged.
				pnTempProtocol.Visible = false;
			}
				
			plotGraph();
		}
		
		private void plotGraph()
		{
			if(glowData != null)
			{	
				glowData.setGraph(gdGraph, isDefinedBeta);
				gdGraph.Invalidate();
			}
		}

		private void lbExposure_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			selectedIndex = lbExposure.SelectedIndex;
			// Reads the text stored for this row, including any unsaved edit made earlier through
			// tbExpDescription_Leave.
			tbExpDescription.Text = descriptionStr[selectedIndex];
			if(tbExpDescription.Text == "Enter Description")
				tbExpDescription.ForeColor = Color.Red;
			else
				tbExpDescription.ForeColor = Color.Black;
		}

		private void tbExpDescription_Leave(object sender, System.EventArgs e)
		{
			isDescriptionChanged = true;
			descriptionStr[selectedIndex] = tbExpDescription.Text;
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			int NO_EXP = composer.exposureList.Count;
			if(isDescriptionChanged)
			{
				for (int exp = 0; exp < NO_EXP; exp++)
				{
					((Exposure)composer.exposureList[exp]).tag = descriptionStr[exp];
				}
			}

			// The last index builds a fresh Exposure sized to the material's trap count; an
			// untouched placeholder becomes an empty tag.
			if( selectedIndex < NO_EXP)
			{
				exposure = (Exposure)composer.exposureList[selectedIndex];
			}
			else
			{
				exposure = new Exposure(composer.material.getNumberOfTrap());
				exposure.tag = (descriptionStr[NO_EXP]=="Enter Description") ? "" : descriptionStr[NO_EXP];
			}

			tempProtocol.Copy(editingTempProtocol);
			
			glowData.Tag = tbGlowDescription.Text;
		}
		
		private void tbBeta_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Text that won't parse, or a value outside 0 to 30, restores the last accepted
				// value; for example "45" reverts.
				double val = Convert.ToDouble( tbBeta.Text );
				if(val < 0 || val > 30 ) throw new Exception();
				editingTempProtocol.beta = val;
			}
			catch (Exception)
			{
				tbBeta.Text = ""+editingTempProtocol.beta;
			}
			finally
			{
			}
		}
		private void tbTempStart_Leave(object sender, System.EventArgs e)
		{
			try
			{
				double val = Convert.ToDouble( tbTempStart.Text );
				// Accepted range is 10 to 400; anything else reverts the box.
				if(val < 10 || val > 400 ) throw new Exception();
				editingTempProtocol.tempStart = val;
			}
			catch (Exception)
			{
				tbTempStart.Text = ""+editingTempProtocol.tempStart;
			}
			finally
			{
			}
		}
		private void tbTempEnd_Leave(object sender, System.EventArgs e)
		{
			try
			{
				double val = Convert.ToDouble( tbTempEnd.Text );
				// Accepted range is 100 to 1000; anything else reverts the box.
				if(val < 100 || val > 1000 ) throw new Exception();
				editingTempProtocol.tempEnd = val;
			}
			catch (Exception)
			{
				tbTempEnd.Text = ""+editingTempProtocol.tempEnd;
			}
			finally
			{
			}
		}
		
		private void cbFixedRange_CheckedChanged(object sender, System.EventArgs e)
		{
			// The range boxes can be edited only when the fixed range is on.
			editingTempProtocol.isFixedRange = cbFixedRange.Checked;
			
			if(editingTempProtocol.isFixedRange)
			{
				tbTempStart.ReadOnly = false;
				tbTempEnd.ReadOnly = false;
			}
			else
			{
				tbTempStart.ReadOnly = true;
				tbTempEnd.ReadOnly = true;
			}
		}
	}
}

/*
 * Hosts one Composer at a time in composerUC and routes every menu command to it. New, Open and
 * Add Glow Data build or change the composer, then have composerUC adjust to it; a new or opened
 * composer replaces the old one only after it has been fully built. Commands that read files go
 * through readFile, which turns any exception into a message, so a failed read leaves the current
 * analysis as it was. The composer's modified flag decides whether New, Open and closing the
 * window first ask the user. The single tempProtocol is shared by every composer and dialog the
 * form creates, while each glow data gets its own copy.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Optimize;
using TLdata;
using TLftn;
using TLuserCtrl;

namespace TLmain
{
	/// <summary>
	/// The main window: one composer shown in ComposerUC, with the menus that open, save and add
	/// to it, run the deconvolution and switch the views.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Replaced as a whole by showComposer; it is never null once the constructor has run.
		/// </summary>
		private Composer composer;
		/// <summary>
		/// Shared by the composer and TLGlowDialog; the dialog updates it after OK.
		/// </summary>
		private TempProtocol tempProtocol = new TempProtocol();
		/// <summary>
		/// The same object is given to composerUC in the constructor and written by the View menu.
		/// </summary>
		private ViewProtocol viewProtocol = new ViewProtocol();
		/// <summary>
		/// The same instance is handed to every OptimaDialog.
		/// </summary>
		private OptimaProtocol optimaProtocol = new OptimaProtocol();

		private TLuserCtrl.ComposerUC composerUC;
		private System.Windows.Forms.MenuStrip msMain;
		private System.Windows.Forms.ToolStripMenuItem tsmFile;
		private System.Windows.Forms.ToolStripMenuItem tsmNew;
		private System.Windows.Forms.ToolStripMenuItem tsmOpen;
		private System.Windows.Forms.ToolStripMenuItem tsmSave;
		private System.Windows.Forms.ToolStripMenuItem tsmSaveAs;
		private System.Windows.Forms.ToolStripMenuItem tsmExport;
		private System.Windows.Forms.ToolStripMenuItem tsmAddGlowData;
		private System.Windows.Forms.ToolStripMenuItem tsmLoadMaterial;
		private System.Windows.Forms.ToolStripMenuItem tsmExit;
		private System.Windows.Forms.ToolStripMenuItem tsmAnalysis;
		private System.Windows.Forms.ToolStripMenuItem tsmDeconvolution;
		private System.Windows.Forms.ToolStripMenuItem tsmView;
		private System.Windows.Forms.ToolStripMenuItem tsmShowData;
		private System.Windows.Forms.ToolStripMenuItem tsmTemperature;
		private System.Windows.Forms.ToolStripMenuItem tsmEachTrap;
		private System.Windows.Forms.ToolStripMenuItem tsmFillEachTrap;
		private System.Windows.Forms.ToolStripMenuItem tsmSum;
		private System.ComponentModel.IContainer components = null;

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			// composerUC exists only after InitializeComponent, so the view protocol and the first
			// composer are set after it.
			InitializeComponent();
			composerUC.viewProtocol = viewProtocol;
			newComposer();
		}

		public Composer Composer
		{
			get { return composer; }
		}

		private void newComposer()
		{
			// A new composer starts with an empty material and instrument, sharing the form's
			// temperature protocol.
			Composer newOne = new Composer(new Material(), new Instrument());
			newOne.setTempProtocol(tempProtocol);
			showComposer(newOne);
		}

		private void showComposer(Composer newOne)
		{
			composer = newOne;
			composerUC.composer = composer;
			// The page index is reset, so the view starts on the first page of the composer it now
			// shows.
			composerUC.selectedPageNumber = 0;
			composerUC.allAdjust();
			setTitle();
		}

		private void setTitle()
		{
			// An empty FilePath stands for a composer never saved.
			Text = "TL Glow Curve Analysis - " + ((composer.FilePath == "") ? "Untitled" : Path.GetFileName(composer.FilePath));
		}

		/// <summary>
		/// True when there is no unsaved work, or the user agrees to drop it.
		/// </summary>
		private bool confirmDiscard()
		{
			// When nothing is modified, the question is not asked at all.
			return !composer.IsModified || MessageBox.Show("The analysis has unsaved changes.\r\nDiscard them?",
				"Confirm - Unsaved Changes", MessageBoxButtons.OKCancel) == DialogResult.OK;
		}

		public void openFile(string path)
		{
			// If loading or setFromXML throws, the exception reaches readFile before showComposer,
			// so the current composer stays shown.
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			Composer opened = new Composer(new Material(), new Instrument());
			opened.setTempProtocol(tempProtocol);
			opened.setFromXML(doc.DocumentElement);
			opened.FilePath = path;
			// Cleared after loading, so a freshly opened file counts as saved.
			opened.IsModified = false;
			showComposer(opened);
		}

		/// <summary>
		/// Writes the analysis; with writePeakDetail the data sets carry the peak rows of the
		/// result, and the composer keeps its own file and modified state.
		/// </summary>
		public void saveFile(string path, bool writePeakDetail)
		{
			// Only a normal save rebinds the composer to the path; an export leaves its FilePath,
			// modified flag and title untouched.
			if(!writePeakDetail) composer.FilePath = path;
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(composer.ToXML(doc, writePeakDetail));
			doc.Save(path);
			if(!writePeakDetail)
			{
				composer.IsModified = false;
				setTitle();
			}
		}

		/// <summary>
		/// Reads the columns of a glow curve: time (three columns only), temperature and
		/// intensity. A .xml file is a glow element written by Save Glow Data; any other file is
		/// text rows of two or three numbers, other rows skipped. Returns null when there is no
		/// glow data.
		/// </summary>
		private double[][] readColumns(string path, out string tag)
		{
			// Text files have no tag, so the empty string is returned for them.
			tag = "";
			if(Path.GetExtension(path).ToLower() == ".xml")
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				// The first glow element anywhere in the document is used.
				XmlElement glowElement = (XmlElement)doc.SelectSingleNode("//glow");
				if(glowElement == null) return null;
				GlowData glow = new GlowData(new Exposure(), new TempData(tempProtocol));
				TempProtocol tp = null;
				glow.setFromXML(glowElement, ref tp);
				int num = glow.getNumData();
				// Fewer than two points counts as no glow data, the same rule as for text files.
				if(num < 2) return null;
				tag = glow.Tag;
				// An XML glow always yields three columns, with the temperature worked out from
				// each time through the glow's own temperature data.
				double[][] xmlColumns = new double[][] { glow.getTime(), new double[num], glow.getIntensity() };
				for(int i = 0; i < num; i++)
					xmlColumns[1][i] = glow.getTempData().getTemp(xmlColumns[0][i]);
				return xmlColumns;
			}

			ArrayList rows = new ArrayList();
			foreach(string line in File.ReadAllLines(path))
			{
				// Spaces, tabs and commas all separate numbers. Example: "300.5, 1.2e3" gives two
				// items.
				string[] items = line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
				double[] row = new double[items.Length];
				// Only rows of two or three items can count; headers and blank lines fail here or
				// in the parse below.
				bool isNumber = (items.Length == 2 || items.Length == 3);
				for(int i = 0; isNumber && i < items.Length; i++)
					isNumber = double.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out row[i]);
				// The first numeric row fixes the column count. Example: after a first row of
				// three numbers, a row of two numbers is skipped.
				if(isNumber && (rows.Count == 0 || ((double[])rows[0]).Length == row.Length))
					rows.Add(row);
			}
			if(rows.Count < 2) return null;
			int cols = ((double[])rows[0]).Length;
			// Turns the list of rows into one array per column: columns[j][i] is item j of row i.
			double[][] columns = new double[cols][];
			for(int j = 0; j < cols; j++)
			{
				columns[j] = new double[rows.Count];
				for(int i = 0; i < rows.Count; i++)
					columns[j][i] = ((double[])rows[i])[j];
			}
			return columns;
		}

		private GlowData makeGlowData(Exposure exposure, double[][] columns)
		{
			// Each glow data keeps its own copy, since it writes its range from it.
			TempProtocol tp = new TempProtocol(tempProtocol);
			// Two columns are read as temperature and intensity, three as time, temperature and
			// intensity.
			if(columns.Length == 2)
				return new GlowData(exposure, columns[0], columns[1], tp);
			return new GlowData(exposure, columns[0], columns[1], columns[2], tp);
		}

		/// <summary>
		/// Previews the glow data in TLGlowDialog, then files it into a data set of the composer.
		/// Returns false when the file holds no glow data or the dialog is cancelled.
		/// </summary>
		public bool addGlowData(string path)
		{
			string tag;
			double[][] columns = readColumns(path, out tag);
			if(columns == null)
			{
				MessageBox.Show("No glow data in " + Path.GetFileName(path) + ".\r\n\r\n" +
					"A glow data file holds rows of two numbers (temperature in K, intensity)\r\n" +
					"or three (time in sec, temperature in K, intensity), or is a saved glow data (.xml).",
					"Add Glow Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			// The preview only feeds the dialog. The glow data that is kept is built again from
			// the same columns, with the exposure the dialog returns.
			GlowData preview = makeGlowData(new Exposure(composer.material.getNumberOfTrap()), columns);
			preview.Tag = tag;

			TLGlowDialog gd = new TLGlowDialog();
			gd.glowData = preview;
			gd.composer = composer;
			gd.tempProtocol = tempProtocol;
			// Only data with a time column has a heating rate; this includes every XML glow.
			gd.isDefinedBeta = (columns.Length == 3);
			bool isOK = (gd.ShowDialog(this) == DialogResult.OK);
			if(isOK)
			{
				GlowData glowData = makeGlowData(gd.exposure, columns);
				glowData.Tag = preview.Tag;
				glowData.FilePath = path;
				composer.addData(glowData);
				composer.IsModified = true;
				composerUC.allAdjust();
			}
			// The dialog is disposed whether it was accepted or cancelled.
			gd.Dispose();
			return isOK;
		}

		public void loadMaterial(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			// The first material element anywhere in the document is used; without one, the
			// exception below becomes readFile's message.
			XmlElement materialElement = (XmlElement)doc.SelectSingleNode("//material");
			if(materialElement == null)
				throw new ApplicationException("No material in " + Path.GetFileName(path) + ".");
			composer.setMaterialFromXML(materialElement);
			composer.IsModified = true;
			composerUC.allAdjust();
		}

		public void saveGlowData(GlowData glowData, string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(glowData.ToXML(doc));
			doc.Save(path);
		}

		/// <summary>
		/// Returns null when the user cancels, and disposes the dialog in both cases.
		/// </summary>
		private string askFile(FileDialog fd, string filter)
		{
			fd.Filter = filter;
			string path = (fd.ShowDialog(this) == DialogResult.OK) ? fd.FileName : null;
			fd.Dispose();
			return path;
		}

		private const string xmlFilter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";

		private void tsmNew_Click(object sender, System.EventArgs e)
		{
			if(confirmDiscard()) newComposer();
		}

		/// <summary>
		/// Asks for a file to read and hands it to read; a file it cannot use is refused with a
		/// message.
		/// </summary>
		private void readFile(string filter, string failure, string title, Action<string> read)
		{
			// A cancelled dialog does nothing; any exception from read, from parsing as well as
			// from I/O, is shown with the file name and the exception's message.
			string path = askFile(new OpenFileDialog(), filter);
			if(path == null) return;
			try
			{
				read(path);
			}
			catch(Exception ex)
			{
				MessageBox.Show(failure + Path.GetFileName(path) + ".\r\n\r\n" + ex.Message, title);
			}
		}

		private void tsmOpen_Click(object sender, System.EventArgs e)
		{
			// The user is asked about unsaved work before the file dialog appears.
			if(confirmDiscard()) readFile(xmlFilter, "Cannot open ", "Open", openFile);
		}

		private void tsmSave_Click(object sender, System.EventArgs e)
		{
			// A composer without a file goes through Save As instead.
			if(composer.FilePath == "") tsmSaveAs_Click(sender, e);
			else saveFile(composer.FilePath, false);
		}

		private void tsmSaveAs_Click(object sender, System.EventArgs e)
		{
			string path = askFile(new SaveFileDialog(), xmlFilter);
			if(path != null) saveFile(path, false);
		}

		private void tsmExport_Click(object sender, System.EventArgs e)
		{
			string path = askFile(new SaveFileDialog(), xmlFilter);
			// The export writes the peak rows of the result and leaves the composer bound to its
			// own file.
			if(path != null) saveFile(path, true);
		}

		private void tsmAddGlowData_Click(object sender, System.EventArgs e)
		{
			readFile("Glow data (*.txt;*.csv;*.dat;*.xml)|*.txt;*.csv;*.dat;*.xml|All files (*.*)|*.*",
				"Cannot read glow data from ", "Add Glow Data", path => addGlowData(path));
		}

		private void tsmLoadMaterial_Click(object sender, System.EventArgs e)
		{
			readFile(xmlFilter, "Cannot load a material from ", "Load Material", loadMaterial);
		}

		private void tsmExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Closing stops if the user declines to discard unsaved changes.
			if(!confirmDiscard()) e.Cancel = true;
		}

		private void tsmDeconvolution_Click(object sender, System.EventArgs e)
		{
			// Deconvolution needs at least one treatment in the composer.
			if(composer.treatmentList.Count == 0)
			{
				MessageBox.Show("Add glow data or load a material first.", "Deconvolution");
				return;
			}
			OptimaDialog od = new OptimaDialog(composer, optimaProtocol, composerUC.selectedPageNumber);
			// Only an accepted dialog marks the analysis modified; the redraw happens either way.
			if(od.ShowDialog(this) == DialogResult.OK) composer.IsModified = true;
			od.Dispose();
			composerUC.redrawAll();
		}

		private void tsmViewSwitch_Click(object sender, System.EventArgs e)
		{
			// CheckOnClick has already flipped the clicked item, so all five flags are read from
			// their present check states.
			viewProtocol.showData = tsmShowData.Checked;
			viewProtocol.showTempGraph = tsmTemperature.Checked;
			viewProtocol.showEachTrapGraph = tsmEachTrap.Checked;
			viewProtocol.fillEachTrapGraph = tsmFillEachTrap.Checked;
			viewProtocol.showSumGraph = tsmSum.Checked;
			composerUC.setGraphViewProtocol();
			// Showing the data tables changes the layout of each data set.
			if(sender == tsmShowData) composerUC.allAdjust();
			else composerUC.redrawGraph();
		}

		private void composerUC_GlowDataSave(object sender, System.EventArgs e)
		{
			// Saving needs a treatment being edited with a page selected; that page's entry in
			// dataList is taken as a GlowData.
			TreatmentUC tUC = composerUC.editingTreatmentUC;
			if(tUC == null || tUC.selectedPageNumber < 0) return;
			GlowData glowData = (GlowData)tUC.treatment.dataList[tUC.selectedPageNumber];
			string path = askFile(new SaveFileDialog(), xmlFilter);
			if(path != null) saveGlowData(glowData, path);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// composerUC is added before msMain, so the menu strip docks to the top first and
		/// composerUC fills what is left.
		/// </summary>
		private void InitializeComponent()
		{
			this.composerUC = new TLuserCtrl.ComposerUC();
			this.msMain = new System.Windows.Forms.MenuStrip();
			this.tsmFile = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmNew = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmSave = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmExport = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmAddGlowData = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmLoadMaterial = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmExit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmAnalysis = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmDeconvolution = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmView = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmShowData = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmTemperature = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmEachTrap = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmFillEachTrap = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmSum = new System.Windows.Forms.ToolStripMenuItem();
			this.msMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// composerUC
			// 
			this.composerUC.Dock = System.Windows.Forms.DockStyle.Fill;
			this.composerUC.Location = new System.Drawing.Point(0, 24);
			this.composerUC.Name = "composerUC";
			this.composerUC.Size = new System.Drawing.Size(784, 497);
			this.composerUC.TabIndex = 1;
			this.composerUC.GlowDataSave += new TLuserCtrl.ComposerUC.GlowDataSaveHandler(this.composerUC_GlowDataSave);
			// 
			// msMain
			// 
			this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmFile,
				this.tsmAnalysis,
				this.tsmView});
			this.msMain.Location = new System.Drawing.Point(0, 0);
			this.msMain.Name = "msMain";
			this.msMain.Size = new System.Drawing.Size(784, 24);
			this.msMain.TabIndex = 0;
			// 
			// tsmFile
			// 
			this.tsmFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmNew,
				this.tsmOpen,
				this.tsmSave,
				this.tsmSaveAs,
				this.tsmExport,
				this.tsmAddGlowData,
				this.tsmLoadMaterial,
				this.tsmExit});
			this.tsmFile.Name = "tsmFile";
			this.tsmFile.Text = "&File";
			// 
			// tsmNew
			// 
			this.tsmNew.Name = "tsmNew";
			this.tsmNew.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
			this.tsmNew.Text = "&New";
			this.tsmNew.Click += new System.EventHandler(this.tsmNew_Click);
			// 
			// tsmOpen
			// 
			this.tsmOpen.Name = "tsmOpen";
			this.tsmOpen.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
			this.tsmOpen.Text = "&Open...";
			this.tsmOpen.Click += new System.EventHandler(this.tsmOpen_Click);
			// 
			// tsmSave
			// 
			this.tsmSave.Name = "tsmSave";
			this.tsmSave.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
			this.tsmSave.Text = "&Save";
			this.tsmSave.Click += new System.EventHandler(this.tsmSave_Click);
			// 
			// tsmSaveAs
			// 
			this.tsmSaveAs.Name = "tsmSaveAs";
			this.tsmSaveAs.Text = "Save &As...";
			this.tsmSaveAs.Click += new System.EventHandler(this.tsmSaveAs_Click);
			// 
			// tsmExport
			// 
			this.tsmExport.Name = "tsmExport";
			this.tsmExport.Text = "&Export Analysis Result...";
			this.tsmExport.Click += new System.EventHandler(this.tsmExport_Click);
			// 
			// tsmAddGlowData
			// 
			this.tsmAddGlowData.Name = "tsmAddGlowData";
			this.tsmAddGlowData.Text = "Add &Glow Data...";
			this.tsmAddGlowData.Click += new System.EventHandler(this.tsmAddGlowData_Click);
			// 
			// tsmLoadMaterial
			// 
			this.tsmLoadMaterial.Name = "tsmLoadMaterial";
			this.tsmLoadMaterial.Text = "Load &Material...";
			this.tsmLoadMaterial.Click += new System.EventHandler(this.tsmLoadMaterial_Click);
			// 
			// tsmExit
			// 
			this.tsmExit.Name = "tsmExit";
			this.tsmExit.Text = "E&xit";
			this.tsmExit.Click += new System.EventHandler(this.tsmExit_Click);
			// 
			// tsmAnalysis
			// 
			this.tsmAnalysis.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmDeconvolution});
			this.tsmAnalysis.Name = "tsmAnalysis";
			this.tsmAnalysis.Text = "&Analysis";
			// 
			// tsmDeconvolution
			// 
			this.tsmDeconvolution.Name = "tsmDeconvolution";
			this.tsmDeconvolution.Text = "&Deconvolution...";
			this.tsmDeconvolution.Click += new System.EventHandler(this.tsmDeconvolution_Click);
			// 
			// tsmView
			// 
			this.tsmView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsmShowData,
				this.tsmTemperature,
				this.tsmEachTrap,
				this.tsmFillEachTrap,
				this.tsmSum});
			this.tsmView.Name = "tsmView";
			this.tsmView.Text = "&View";
			// 
			// tsmShowData
			// 
			this.tsmShowData.CheckOnClick = true;
			this.tsmShowData.Name = "tsmShowData";
			this.tsmShowData.Text = "Show &Data";
			this.tsmShowData.Click += new System.EventHandler(this.tsmViewSwitch_Click);
			// 
			// tsmTemperature
			// 
			this.tsmTemperature.Checked = true;
			this.tsmTemperature.CheckOnClick = true;
			this.tsmTemperature.Name = "tsmTemperature";
			this.tsmTemperature.Text = "&Temperature";
			this.tsmTemperature.Click += new System.EventHandler(this.tsmViewSwitch_Click);
			// 
			// tsmEachTrap
			// 
			this.tsmEachTrap.Checked = true;
			this.tsmEachTrap.CheckOnClick = true;
			this.tsmEachTrap.Name = "tsmEachTrap";
			this.tsmEachTrap.Text = "&Each Trap";
			this.tsmEachTrap.Click += new System.EventHandler(this.tsmViewSwitch_Click);
			// 
			// tsmFillEachTrap
			// 
			this.tsmFillEachTrap.Checked = true;
			this.tsmFillEachTrap.CheckOnClick = true;
			this.tsmFillEachTrap.Name = "tsmFillEachTrap";
			this.tsmFillEachTrap.Text = "&Fill Each Trap";
			this.tsmFillEachTrap.Click += new System.EventHandler(this.tsmViewSwitch_Click);
			// 
			// tsmSum
			// 
			this.tsmSum.Checked = true;
			this.tsmSum.CheckOnClick = true;
			this.tsmSum.Name = "tsmSum";
			this.tsmSum.Text = "&Sum";
			this.tsmSum.Click += new System.EventHandler(this.tsmViewSwitch_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 521);
			this.Controls.Add(this.composerUC);
			this.Controls.Add(this.msMain);
			this.MainMenuStrip = this.msMain;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TL Glow Curve Analysis";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.msMain.ResumeLayout(false);
			this.msMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

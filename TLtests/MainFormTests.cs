/*
 * Drives the main window as a user would. xUnit builds a new instance for each test, so each test
 * gets its own shown MainForm and its own temporary folder. Tests write glow-curve files into that
 * folder, add them through addGlowData while Helpers.Answering fills in the glow dialog, then
 * check the composer, the controls and the files written. Dispose clears the modified flag, closes
 * the window and deletes the folder with everything the test wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TLdata;
using TLftn;
using TLmain;
using TLuserCtrl;
using Xunit;

namespace TLtests
{
	/// <summary>
	/// The jobs through the main window, answering its dialogs as a user would.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// The Guid keeps folders of separate test instances apart, so files from one test never
		/// meet another's.
		/// </summary>
		string folder = Path.Combine(Path.GetTempPath(), "TLtests-" + Guid.NewGuid());
		MainForm main = new MainForm();

		public MainFormTests()
		{
			Directory.CreateDirectory(folder);
			main.Show();
		}

		public void Dispose()
		{
			// Cleared before Close because Close runs outside Helpers.Answering, so no dialog it
			// opened would be answered.
			main.Composer.IsModified = false;
			main.Close();
			// Recursive, so the data, analysis and export files written by the test go with the
			// folder.
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Writes text into the test folder and returns the full path; the body names
		/// System.IO.File in full because this method hides that class inside the type.
		/// </summary>
		string File(string name, string text)
		{
			string path = Path.Combine(folder, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		string Columns(string name, bool withTime)
		{
			// The curve comes from the first order model with E 1.0, s 1e12, n0 1e9 and heating
			// rate 2, and has 101 points.
			double[][] curve = Helpers.FirstOrderCurve(1.0, 1e12, 1e9, 2);
			string text = "# a measured glow curve\r\n";
			for(int i = 0; i < curve[0].Length; i++)
				text += (withTime ? (i * 1.0) + "," : "") + curve[0][i] + "\t" + curve[1][i] + "\r\n";
			return File(name, text);
		}

		/// <summary>
		/// Returns what addGlowData returned. Every form that opens is answered: the glow dialog
		/// gets heating rate 2 and the description, then btOK is pressed, or a message box gets
		/// DialogResult.OK.
		/// </summary>
		bool Add(string path, string description)
		{
			bool added = false;
			Helpers.Answering(() => added = main.addGlowData(path), form => {
				if(form is TLGlowDialog)
				{
					TextBox beta = Helpers.Field<TextBox>(form, "tbBeta");
					// The rate is typed only when the box accepts input.
					if(!beta.ReadOnly)
					{
						beta.Text = "2";
						// The Leave handler is called by hand because no focus change happens in
						// the test, and the typed rate would otherwise not be taken.
						Helpers.Call(form, "tbBeta_Leave", beta, EventArgs.Empty);
					}
					if(description != null) Helpers.Field<TextBox>(form, "tbGlowDescription").Text = description;
				}
				Helpers.OkOr("btOK")(form);
			});
			return added;
		}

		ComposerUC ComposerUC
		{
			// Reads the window's private composerUC field.
			get { return Helpers.Field<ComposerUC>(main, "composerUC"); }
		}

		[Fact]
		public void StartsWithAnEmptyComposer()
		{
			Assert.Empty(main.Composer.treatmentList);
			Assert.Empty(main.Composer.material.trapList);
			Assert.False(main.Composer.IsModified);
			// The control shows the same Composer instance the window holds, not a copy.
			Assert.Same(main.Composer, Helpers.Field<Composer>(ComposerUC, "__composer"));
		}

		[Fact]
		public void TextAndSavedGlowFilesBecomeDataSets()
		{
			// A two-column text file becomes one data set of 101 points, taking the typed rate 2
			// and the description.
			Assert.True(Add(Columns("two.txt", false), "two columns"));
			Treatment set = (Treatment)Assert.Single(main.Composer.treatmentList);
			GlowData glow = (GlowData)set.dataList[0];
			Assert.Equal("two columns", glow.Tag);
			Assert.Equal(2, glow.getTempData().getBeta(), 9);
			Assert.Equal(101, glow.getNumData());
			Assert.True(main.Composer.IsModified);

			// A three-column csv with a time column also becomes a data set, and it comes with an
			// exposure of its own.
			Assert.True(Add(Columns("three.csv", true), null));
			Assert.Equal(2, main.Composer.treatmentList.Count);
			Assert.Equal(2, main.Composer.exposureList.Count);

			string saved = Path.Combine(folder, "glow.xml");
			// A glow saved by the window is read back with its tag, its path and the same
			// intensities, and shows as a third tab.
			main.saveGlowData(glow, saved);
			Assert.True(Add(saved, null));
			GlowData read = (GlowData)((Treatment)main.Composer.treatmentList[2]).dataList[0];
			Assert.Equal("two columns", read.Tag);
			Assert.Equal(saved, read.FilePath);
			Assert.Equal(glow.getIntensity(), read.getIntensity());
			Assert.Equal(3, ComposerUC.Controls.OfType<TabControl>().First().TabCount);
		}

		[Fact]
		public void AFileWithoutGlowDataIsRefused()
		{
			// Rows that are not numbers and an XML file whose root is a composer rather than a
			// glow are both refused, and no data set is left behind.
			Assert.False(Add(File("notes.txt", "temperature intensity\r\nnot a number\r\n1 2 3 4\r\n"), null));
			Assert.False(Add(File("other.xml", "<composer/>"), null));
			Assert.Empty(main.Composer.treatmentList);
		}

		[Fact]
		public void AnalysisSavesReopensEqualAndExportsPeakRows()
		{
			Add(Columns("two.txt", false), "sample");
			main.Composer.addTrap(0, new Trap(KineticModel.O1K, 1.0), new System.Collections.ArrayList { Exposure.getDefaultExpParameter() });
			string path = Path.Combine(folder, "analysis.xml");
			// saveFile with false writes the analysis, clears the modified flag and puts the file
			// name into the title.
			main.saveFile(path, false);
			Assert.False(main.Composer.IsModified);
			Assert.Contains("analysis.xml", main.Text);

			main.openFile(path);
			Assert.Equal(path, main.Composer.FilePath);
			string again = Path.Combine(folder, "again.xml");
			main.saveFile(again, false);
			// After reopening and saving under a new name, the only allowed difference is the file
			// name inside the text.
			Assert.Equal(System.IO.File.ReadAllText(path).Replace("analysis.xml", "again.xml"), System.IO.File.ReadAllText(again));

			string export = Path.Combine(folder, "result.xml");
			// Saving with true exports; the current file path stays at again.xml.
			main.saveFile(export, true);
			Assert.Equal(again, main.Composer.FilePath);
			XmlDocument doc = new XmlDocument();
			doc.Load(export);
			// 102 is the same 1 + 101 count that TLdataTests checks: one trap and the 101 points
			// of the data set.
			Assert.Equal(102, doc.SelectNodes("/composer/treatment/peakdata").Count);
		}

		[Fact]
		public void MaterialLoadsIntoANewComposerAsAnEditableSimulation()
		{
			Add(Columns("two.txt", false), null);
			main.Composer.addTrap(0, new Trap(KineticModel.GA, 1.1), new System.Collections.ArrayList { Exposure.getDefaultExpParameter() });
			string path = Path.Combine(folder, "analysis.xml");
			main.saveFile(path, false);
			// New is called with no Answering because saveFile has just cleared the modified flag.
			Helpers.Call(main, "tsmNew_Click", null, EventArgs.Empty);
			// Loading only the material of an analysis gives one simulation set with no data and
			// an editable temperature profile, and keeps the trap's GA model.
			main.loadMaterial(path);
			Treatment simulation = (Treatment)Assert.Single(main.Composer.treatmentList);
			Assert.Empty(simulation.dataList);
			Assert.True(simulation.tempData.getIsEditable());
			Assert.Equal(KineticModel.GA, ((Trap)main.Composer.material.trapList[0]).kineticModel);
			// A file with a glow root holds no material, and loadMaterial throws.
			Assert.Throws<ApplicationException>(() => main.loadMaterial(File("empty.xml", "<glow/>")));
		}

		[Fact]
		public void GlowDataSaveWritesTheRightClickedGlow()
		{
			Add(Columns("two.txt", false), "to save");
			Helpers.Field<ToolStripMenuItem>(main, "tsmShowData").PerformClick();
			TabControl sets = ComposerUC.Controls.OfType<TabControl>().First();
			TreatmentUC treatmentUC = (TreatmentUC)sets.TabPages[0].Controls[0];
			// The right click selects the data set whose glow the save menu writes.
			Helpers.Call(ComposerUC, "tUC_RightClickOnTab", treatmentUC, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
			string path = Path.Combine(folder, "saved-glow.xml");
			// FileName types the path into the dialog's empty combo box and presses Save.
			Helpers.Answering(() => Helpers.Call(ComposerUC, "tsmSaveGlowData_Click", null, EventArgs.Empty), Helpers.FileName(path));
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			Assert.Equal("to save", doc.DocumentElement.GetAttribute("tag"));
			// The saved file holds the tag given when the data was added, plus one data node for
			// each of the 101 points.
			Assert.Equal(101, doc.SelectNodes("/glow/glowData/data").Count);
		}

		[Fact]
		public void ViewSwitchesReachEachDataSet()
		{
			Add(Columns("two.txt", false), null);
			ViewProtocol view = Helpers.Field<ViewProtocol>(main, "viewProtocol");
			Helpers.Field<ToolStripMenuItem>(main, "tsmShowData").PerformClick();
			// Toggling the sum menu turns showSumGraph off, while showData stays on.
			Helpers.Field<ToolStripMenuItem>(main, "tsmSum").PerformClick();
			Assert.True(view.showData);
			Assert.False(view.showSumGraph);
			TreatmentUC treatmentUC = (TreatmentUC)ComposerUC.Controls.OfType<TabControl>().First().TabPages[0].Controls[0];
			// The view state reaches the TreatmentUC in the first tab and its treatment.
			Assert.True(treatmentUC.ShowData);
			Assert.False(treatmentUC.treatment.ShowSumGraph);
		}

		[Fact]
		public void NewAsksBeforeDroppingUnsavedWork()
		{
			Add(Columns("two.txt", false), null);
			Composer before = main.Composer;
			// Any form that opens is answered: Cancel keeps the unsaved composer, while OK makes
			// New replace it with an empty one.
			Helpers.Answering(() => Helpers.Call(main, "tsmNew_Click", null, EventArgs.Empty), form => form.DialogResult = DialogResult.Cancel);
			Assert.Same(before, main.Composer);
			Helpers.Answering(() => Helpers.Call(main, "tsmNew_Click", null, EventArgs.Empty), form => form.DialogResult = DialogResult.OK);
			Assert.NotSame(before, main.Composer);
			Assert.Empty(main.Composer.treatmentList);
		}
	}
}

/*
 * Drives the user controls by calling their private handlers through Helpers.Call, the way clicks
 * and mouse moves would, and answers any dialogs they open with Helpers.Answering. A ComposerUC is
 * hosted in a shown form to test its tables, menus and tabs. TrapDialog is opened on a composer's
 * first data set to add, remove, revert and convert traps. The last test drags the temperature
 * curve of a simulation built from a material alone, then deletes the node it added.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using TLdata;
using TLftn;
using TLgraph;
using TLuserCtrl;
using Xunit;

namespace TLtests
{
	public class UserControlTests
	{
		/// <summary>
		/// Sets viewProtocol and composer, docks the control in an 800 by 520 host and shows it
		/// before allAdjust builds its tables and tabs.
		/// </summary>
		static ComposerUC Shown(Composer composer, Form host)
		{
			ComposerUC composerUC = new ComposerUC();
			composerUC.viewProtocol = new ViewProtocol();
			composerUC.composer = composer;
			composerUC.Dock = DockStyle.Fill;
			host.Size = new System.Drawing.Size(800, 520);
			host.Controls.Add(composerUC);
			host.Show();
			composerUC.allAdjust();
			return composerUC;
		}

		/// <summary>
		/// Index 1 with editing off is the new trap placed after the existing one.
		/// </summary>
		static TrapDialog Open(Composer composer, bool isEditingMode, int trapIndex)
		{
			TrapDialog dialog = new TrapDialog();
			dialog.composer = composer;
			dialog.currTreatment = (Treatment)composer.treatmentList[0];
			dialog.isEditingMode = isEditingMode;
			dialog.currTrapIndex = trapIndex;
			dialog.Show();
			return dialog;
		}

		[Fact]
		public void RemovedTrapComesBackOnRevert()
		{
			Composer composer = Helpers.FittingComposer(0);
			Parameter n0 = (Parameter)((Exposure)composer.exposureList[0]).n0List[0];
			TrapDialog dialog = Open(composer, true, 0);
			// The remove prompt has no button named none, so it is answered with DialogResult.OK.
			Helpers.Answering(() => Helpers.Field<Button>(dialog, "btRemove").PerformClick(), Helpers.OkOr("none"));
			Assert.Equal(0, composer.material.getNumberOfTrap());
			Assert.Empty(((Exposure)composer.exposureList[0]).n0List);
			Helpers.Field<Button>(dialog, "btRevert").PerformClick();
			Assert.Equal(1, composer.material.getNumberOfTrap());
			// Revert brings back the same n0 instance and the trap's function.
			Assert.Same(n0, ((Exposure)composer.exposureList[0]).n0List[0]);
			Assert.Single(((Treatment)composer.treatmentList[0]).functionList);
			dialog.Close();
			// Closing without OK after the revert keeps the trap.
			Assert.Equal(1, composer.material.getNumberOfTrap());
		}

		[Fact]
		public void TrapDialogListsTheFiveModelsAndCancelRemovesTheNewTrap()
		{
			Composer composer = Helpers.FittingComposer(0);
			TrapDialog dialog = Open(composer, false, 1);
			ComboBox models = Helpers.Field<ComboBox>(dialog, "cbKineticModel");
			Assert.Equal(Enum.GetValues(typeof(KineticModel)).Cast<KineticModel>().Select(m => Trap.getKineticModelStr(m)),
				models.Items.Cast<string>());
			models.SelectedItem = Trap.getKineticModelStr(KineticModel.GOK);
			// Choosing a model adds the new trap, with its function, at once.
			Assert.Equal(2, composer.material.getNumberOfTrap());
			Assert.Equal(KineticModel.GOK, ((Trap)composer.material.trapList[1]).kineticModel);
			Assert.Equal(2, ((Treatment)composer.treatmentList[0]).functionList.Count);
			dialog.Close();
			// Closing without OK takes the new trap and its n0 away again.
			Assert.Equal(1, composer.material.getNumberOfTrap());
			Assert.Single(((Exposure)composer.exposureList[0]).n0List);
		}

		[Fact]
		public void EditingTrapToFullIterationSeedsM0AndOkKeepsIt()
		{
			Composer composer = Helpers.FittingComposer(0);
			TrapDialog dialog = Open(composer, true, 0);
			Helpers.Field<ComboBox>(dialog, "cbKineticModel").SelectedItem = Trap.getKineticModelStr(KineticModel.FI);
			Trap trap = (Trap)composer.material.trapList[0];
			Assert.Equal(KineticModel.FI, trap.kineticModel);
			Assert.Equal("m0", trap.param[5].tag);
			Assert.Equal(1e9, trap.param[5].val);
			dialog.DialogResult = DialogResult.OK;
			dialog.Close();
			// OK keeps the converted trap.
			Assert.Equal(KineticModel.FI, ((Trap)composer.material.trapList[0]).kineticModel);
		}

		[Fact]
		public void FixCellsToggleAndTheUnknownNumberingFollows()
		{
			Composer composer = Helpers.FittingComposer(0);
			using(Form host = new Form())
			{
				ComposerUC composerUC = Shown(composer, host);
				Table material = Helpers.Field<Table>(composerUC, "tbMaterial");
				// The first row holds the model name and the unknown numbers 1 and 2 of E and s.
				Assert.Equal(new[] { "1st order Kinetics", "1", "2" }, material.Cont[0].Take(3));
				// Clicking E's cell makes E a fixed parameter; s becomes unknown 1, and only s and
				// n0 are left in the unknown table.
				Helpers.Call(composerUC, "tbMaterial_TableClick", material, new TableEventArgs(0, 1));
				Assert.True(((Trap)composer.material.trapList[0]).param[0].isFixed);
				Assert.Equal(new[] { "Fix", "1" }, material.Cont[0].Skip(1).Take(2));
				Assert.Equal(2, Helpers.Field<Table>(composerUC, "tbUnknown").Cont.Length);
				Helpers.Call(composerUC, "tbInstrument_TableClick", null, new TableEventArgs(1, 1));
				Assert.True(composer.instrument.paramArray[1].isFixed);
				// NOISE, which is not free until now, becomes free; E is fixed, so the instrument
				// comes first and NOISE is shown as unknown 1.
				Helpers.Call(composerUC, "tbInstrument_TableClick", null, new TableEventArgs(0, 1));
				Assert.Equal("1", Helpers.Field<Table>(composerUC, "tbInstrument").Cont[0][1]);
				Assert.True(composer.IsModified);
			}
		}

		[Fact]
		public void ParamDialogOkWritesTheEditedValueAndRefusesOutOfRange()
		{
			Composer composer = Helpers.FittingComposer(0);
			using(Form host = new Form())
			{
				ComposerUC composerUC = Shown(composer, host);
				string messages = "";
				// Clicking row 0 of the unknown table opens ParamDialog for the first unknown.
				Helpers.Answering(() => Helpers.Call(composerUC, "tbUnknown_TableClick", null, new TableEventArgs(0, 1)), form => {
					if(form is ParamDialog)
					{
						TextBox value = Helpers.Field<TextBox>(form, "tbVal");
						value.Text = "5";
						// A value of 5 is out of range and opens a message box, whose title is
						// collected in messages.
						Helpers.Call(form, "tbVal_Leave", value, EventArgs.Empty);
						value.Text = "1.25";
						Helpers.Call(form, "tbVal_Leave", value, EventArgs.Empty);
						Helpers.Press(form, "btOK");
					}
					else
					{
						messages += form.Text;
						form.DialogResult = DialogResult.OK;
					}
				});
				// Exactly one message box came up, and the in-range 1.25 is the value written.
				Assert.Equal("입력범위 초과", messages);
				Assert.Equal(1.25, ((Trap)composer.material.trapList[0]).param[0].val, 9);
			}
		}

		[Fact]
		public void DataSetAndGlowDataMenusEditAndRemove()
		{
			Composer composer = Helpers.FittingComposer(0);
			// The same exposure with rate 2 puts a second glow into set 0; Exposure(1) with rate 5
			// makes a second set.
			composer.addData(Helpers.Glow((Exposure)composer.exposureList[0], 1.0, 2));
			composer.addData(Helpers.Glow(new Exposure(1), 1.0, 5));
			using(Form host = new Form())
			{
				ComposerUC composerUC = Shown(composer, host);
				composerUC.viewProtocol.showData = true;
				composerUC.allAdjust();
				TabControl sets = Helpers.Field<TabControl>(composerUC, "tcAllData");
				Helpers.Answering(() => Helpers.Call(composerUC, "tsmShowTreatmentinfo_Click", null, EventArgs.Empty), form => {
					Helpers.Field<TextBox>(form, "tbDescription").Text = "first";
					Helpers.Press(form, "btOK");
				});
				// The data set description is stored on its exposure.
				Assert.Equal("first", ((Exposure)composer.exposureList[0]).tag);

				TreatmentUC first = (TreatmentUC)sets.TabPages[0].Controls[0];
				// The right click selects the first glow, which the info and remove menus act on.
				Helpers.Call(composerUC, "tUC_RightClickOnTab", first, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
				Helpers.Answering(() => Helpers.Call(composerUC, "tsmShowGlowDataInfo_Click", null, EventArgs.Empty), form => {
					Helpers.Field<TextBox>(form, "tbDescription").Text = "glow one";
					Helpers.Press(form, "btOK");
				});
				Assert.Equal("glow one", ((GlowData)((Treatment)composer.treatmentList[0]).dataList[0]).Tag);
				Helpers.Answering(() => Helpers.Call(composerUC, "tsmRemoveGlowData_Click", null, EventArgs.Empty), Helpers.OkOr("none"));
				// One of the two glows is left.
				Assert.Single(((Treatment)composer.treatmentList[0]).dataList);

				// Selects the second data set, whose exposure nothing else uses, so removing the
				// set drops that exposure too.
				composerUC.selectedPageNumber = 1;
				Helpers.Answering(() => Helpers.Call(composerUC, "tsmRemoveTreatment_Click", null, EventArgs.Empty), Helpers.OkOr("none"));
				Assert.Single(composer.treatmentList);
				Assert.Single(composer.exposureList);
				Assert.Equal(1, sets.TabCount);
				Assert.True(composer.IsModified);
			}
		}

		[Fact]
		public void DraggingTheTemperatureCurveAddsANodeAndDeleteNodeRemovesIt()
		{
			Composer composer = Helpers.NewComposer();
			// A material alone gives a simulation set with an editable profile, which the mouse
			// can drag.
			XmlMaterial(composer);
			using(Form host = new Form())
			{
				ComposerUC composerUC = Shown(composer, host);
				TabControl sets = Helpers.Field<TabControl>(composerUC, "tcAllData");
				TreatmentUC treatmentUC = (TreatmentUC)sets.TabPages[0].Controls[0];
				Graph2D graph = Helpers.Field<Graph2D>(treatmentUC, "graph");
				TempData tempData = ((Treatment)composer.treatmentList[0]).tempData;
				Axis time = graph.getAxisList().Cast<Axis>().First(a => a.getAxisPos() == Axis.BOTTOM);
				Axis temp = graph.getAxisList().Cast<Axis>().First(a => a.getAxisPos() == Axis.RIGHT);
				Func<Axis, double, int, int, int> pixel = (axis, value, from, to) =>
					Enumerable.Range(from, to - from).OrderBy(p => Math.Abs(axis.getDouble(p) - value)).First();
				// x is at 15 s, y is the curve's temperature at 15 s, and y2 is at 400 K.
				int x = pixel(time, 15, 0, graph.Width), y = pixel(temp, tempData.getTemp(15), 0, graph.Height), y2 = pixel(temp, 400, 0, graph.Height);

				// Hover, press, drag and release: the curve is grabbed at 15 s and pulled to 400
				// K, which inserts a node there.
				Helpers.Call(treatmentUC, "graph_MouseMove", graph, new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
				Helpers.Call(treatmentUC, "graph_MouseDown", graph, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
				Helpers.Call(treatmentUC, "graph_MouseMove", graph, new MouseEventArgs(MouseButtons.Left, 0, x, y2, 0));
				Helpers.Call(treatmentUC, "graph_MouseUp", graph, new MouseEventArgs(MouseButtons.Left, 1, x, y2, 0));
				Assert.Equal(3, tempData.getDataList().Count);
				Assert.Equal(400, tempData.getTemp(15), 0);
				Assert.True(composer.IsModified);

				// Hovering over the new node is what makes the menu offer to delete it.
				Helpers.Call(treatmentUC, "graph_MouseMove", graph, new MouseEventArgs(MouseButtons.None, 0, x, y2, 0));
				ContextMenu menu = graph.ContextMenu;
				// what opening the menu over the graph does: it becomes the menu's source, then Popup
				typeof(ContextMenu).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.First(f => f.FieldType == typeof(Control)).SetValue(menu, graph);
				Helpers.Call(treatmentUC, "cmGraph_Popup", menu, EventArgs.Empty);
				// The node added by the drag has index 1.
				Assert.Equal("Delete Node 1", menu.MenuItems[0].Text);
				menu.MenuItems[0].PerformClick();
				Assert.Equal(2, tempData.getDataList().Count);
			}
		}

		static void XmlMaterial(Composer composer)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// The material of FittingComposer(0) goes through XML into the target composer.
			composer.setMaterialFromXML(Helpers.FittingComposer(0).material.ToXML(doc));
		}
	}
}

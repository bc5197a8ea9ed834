/*
 * Checks the Optimize simplex and OptimaDialog. Most tests use Helpers.FittingComposer(0.08),
 * whose trap starts at E 1.08 against data made with E 1.0. Dialog opens the fitter non-modally
 * with RandomLoop 3, so the test can call Iterate or ErrorF directly and then close the dialog
 * with OK or Cancel. The checks cover four things: the error falls and OK keeps it; Cancel
 * restores the start unknowns; the Iterate button changes controls only on the UI thread; and
 * unknowns outside their range are held at the range and cost extra error.
 */
using System;
using System.Windows.Forms;
using Optimize;
using TLdata;
using Xunit;

namespace TLtests
{
	public class OptimizeTests
	{
		[Fact]
		public void MidPointIsTheCentroidOfTheOtherVertices()
		{
			Simplex simplex = new Simplex(new double[] { 0.4, 0.2 }, 50);
			// vertices (0.4, 0.2), (0.6, 0.2), (0.4, 0.3)
			double[] mid = simplex.midPoint(2);
			// midPoint(k) averages every vertex except k: without (0.4, 0.3) it is ((0.4+0.6)/2,
			// 0.2) = (0.5, 0.2), and without (0.6, 0.2) it is (0.4, (0.2+0.3)/2) = (0.4, 0.25).
			Assert.Equal(0.5, mid[0], 9);
			Assert.Equal(0.2, mid[1], 9);
			mid = simplex.midPoint(1);
			Assert.Equal(0.4, mid[0], 9);
			Assert.Equal(0.25, mid[1], 9);
		}

		static OptimaDialog Dialog(Composer composer)
		{
			OptimaProtocol protocol = new OptimaProtocol();
			protocol.RandomLoop = 3;
			OptimaDialog dialog = new OptimaDialog(composer, protocol, 0);
			// Shown, not ShowDialog, so control comes back to the test at once.
			dialog.Show();
			return dialog;
		}

		[Fact]
		public void DeconvolutionLowersTheErrorAndOkKeepsTheFit()
		{
			Composer composer = Helpers.FittingComposer(0.08);
			double start = composer.getAllError();
			OptimaDialog dialog = Dialog(composer);
			double fitted = dialog.Iterate();
			// The fit has to cut the starting error to below a quarter.
			Assert.True(fitted < start / 4, "error " + start + " -> " + fitted);
			dialog.DialogResult = DialogResult.OK;
			dialog.Close();
			// After OK, the composer keeps the fitted parameters and so returns the error Iterate
			// reported.
			Assert.Equal(fitted, composer.getAllError(), 9);
		}

		[Fact]
		public void IterateButtonChangesTheDialogOnlyOnItsThreadAndClosingStopsIt()
		{
			Composer composer = Helpers.FittingComposer(0.08);
			double[] start = (double[])composer.unknowns.Clone();
			OptimaDialog dialog = Dialog(composer);
			Button iterate = Helpers.Field<Button>(dialog, "btIterate");
			Label progress = Helpers.Field<Label>(dialog, "lbProgress");
			int ui = System.Threading.Thread.CurrentThread.ManagedThreadId;
			string elsewhere = "";
			// Records the name of any control whose text changes on a thread other than the test's
			// UI thread.
			EventHandler check = (sender, e) => {
				if(System.Threading.Thread.CurrentThread.ManagedThreadId != ui) elsewhere += ((Control)sender).Name + " ";
			};
			progress.TextChanged += check;
			iterate.TextChanged += check;
			iterate.PerformClick();
			// until the worker has also prepared the next thread
			for(int i = 0; i < 3000 && Helpers.Field<System.Threading.Thread>(dialog, "IterationThread").ThreadState != System.Threading.ThreadState.Unstarted; i++)
			{
				// DoEvents runs the updates that the worker sends to the UI thread; the loop gives
				// up after 3000 rounds of 10 ms.
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			// The run reached its end and every text change happened on the UI thread.
			Assert.Equal("100%", progress.Text);
			Assert.Equal("", elsewhere);

			// A second run is started and the dialog is cancelled while it is under way; after the
			// wait, the unknowns are back at their start values.
			iterate.PerformClick();
			System.Threading.Thread.Sleep(50);
			dialog.DialogResult = DialogResult.Cancel;
			dialog.Close();
			System.Threading.Thread.Sleep(200);
			Assert.Equal(start, composer.unknowns);
		}

		[Fact]
		public void CancelRestoresTheStartValues()
		{
			Composer composer = Helpers.FittingComposer(0.08);
			double[] start = (double[])composer.unknowns.Clone();
			OptimaDialog dialog = Dialog(composer);
			dialog.Iterate();
			dialog.DialogResult = DialogResult.Cancel;
			dialog.Close();
			Assert.Equal(start, composer.unknowns);
			// 1.08 is the 1.0 peak energy plus the dE of 0.08 given to FittingComposer.
			Assert.Equal(1.08, ((Trap)composer.material.trapList[0]).param[0].val, 9);
		}

		[Fact]
		public void UnknownsOutsideTheirRangeArePenalisedAndParametersStayInRange()
		{
			Composer composer = Helpers.FittingComposer(0.08);
			Trap trap = (Trap)composer.material.trapList[0];
			OptimaDialog dialog = Dialog(composer);
			double[] outside = (double[])composer.unknowns.Clone();
			// Regulated values of -0.6 and -0.5 lie below the 0 end of the range; the clamped copy
			// puts both at 0.
			outside[composer.getUnknownOrder(trap.param[0])] = -0.6;
			outside[composer.getUnknownOrder(trap.param[1])] = -0.5;
			double[] clamped = (double[])outside.Clone();
			clamped[composer.getUnknownOrder(trap.param[0])] = 0;
			clamped[composer.getUnknownOrder(trap.param[1])] = 0;
			// ErrorF sets the parameters from the unknowns, holding them at their minimum.
			double error = dialog.ErrorF(outside);
			Assert.Equal(trap.param[0].minVal, trap.param[0].val, 9);
			// Compared as a ratio because the precision argument counts decimal places, which is
			// too fine for a large value like s.
			Assert.Equal(1, trap.param[1].val / trap.param[1].minVal, 9);
			Assert.True(!double.IsNaN(error) && !double.IsInfinity(error), "error " + error);
			// The error stays finite but is larger than at the clamped point, so leaving the range
			// costs extra error.
			Assert.True(error > dialog.ErrorF(clamped), "error " + error);
			dialog.Close();
		}
	}
}

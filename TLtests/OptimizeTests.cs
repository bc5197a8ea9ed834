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
			Assert.True(fitted < start / 4, "error " + start + " -> " + fitted);
			dialog.DialogResult = DialogResult.OK;
			dialog.Close();
			Assert.Equal(fitted, composer.getAllError(), 9);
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
			Assert.Equal(1.08, ((Trap)composer.material.trapList[0]).param[0].val, 9);
		}
	}
}

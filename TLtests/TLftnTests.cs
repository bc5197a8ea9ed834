/*
 * Checks the glow functions and the temperature helpers they rely on. Most tests sample a TLglow
 * on an even time grid with PeakTime and compare peak positions or values with the maximum
 * condition, with another model, or with a fresh instance. Other tests cover TLmath.Ex near its
 * series bound, ft on linear and arbitrary profiles, XML written under another culture, how
 * checkLinearity sorts profiles, node editing, Parameter scaling both ways, and the GlowData XML
 * round trip.
 */
using System;
using System.Xml;
using TLdata;
using TLftn;
using Xunit;

namespace TLtests
{
	public class TLftnTests
	{
		static double PeakTime(TLglow glow, double measureTime)
		{
			// Scans 2001 evenly spaced times from 0 to measureTime and returns the earliest time
			// with the largest value; the grid step is measureTime / 2000, for example 0.05 s over
			// 100 s.
			double best = 0, bestVal = -1;
			for(int i = 0; i <= 2000; i++)
			{
				double t = i * measureTime / 2000, v = glow.getValue(t);
				if(v > bestVal) { bestVal = v; best = t; }
			}
			return best;
		}

		[Fact]
		public void FirstOrderPeakMeetsTheMaximumCondition()
		{
			// At the maximum of a first order peak, beta E / k Tm^2 = s exp(-E / k Tm).
			TempData tempData = new TempData(2, 300, 100);
			TLglow glow = new TLglow1OK(1e9, 1.0, 1e12, tempData);
			double tm = tempData.getTemp(PeakTime(glow, 100));
			// The 2 is the heating rate given to TempData and the 1.0 is E; the 5% band allows for
			// reading Tm off the 0.05 s grid.
			double left = 2 * 1.0 / (TLmath.BoltzmanConst * tm * tm);
			double right = 1e12 * Math.Exp(-1.0 / (TLmath.BoltzmanConst * tm));
			Assert.InRange(left / right, 0.95, 1.05);
		}

		[Theory]
		[InlineData(KineticModel.O1K)]
		[InlineData(KineticModel.O2K)]
		[InlineData(KineticModel.GOK)]
		[InlineData(KineticModel.GA)]
		[InlineData(KineticModel.FI)]
		public void EachKineticModelGivesOnePeakInsideTheHeating(KineticModel model)
		{
			Trap trap = new Trap(model, 1.0);
			// second order takes s' = s / n0
			trap.param[1].val = (model == KineticModel.O2K) ? 1e3 : 1e12;
			TempData tempData = new TempData(2, 300, 150);
			TLglow glow = trap.createFtn(new Parameter(1e9), tempData);
			double peak = PeakTime(glow, 150);
			// One peak inside the heating means it lies between 5 and 145 s, stands at least ten
			// times above the value at 1 s, and is higher than the value at 149 s.
			Assert.InRange(peak, 5, 145);
			Assert.True(glow.getValue(peak) > 10 * glow.getValue(1));
			Assert.True(glow.getValue(149) < glow.getValue(peak));
		}

		[Fact]
		public void GeneralOrderNearOneFollowsFirstOrderAndAdjustUpdatesIt()
		{
			TempData tempData = new TempData(2, 300, 100);
			TLglow first = new TLglow1OK(1e9, 1.0, 1e12, tempData);
			TLglow general = new TLglowGOK(1e9, 1.0, 1e12, 1.001, tempData);
			double t = PeakTime(first, 100);
			// With b 1.001 the general order curve is within 1% of the first order one at its
			// peak.
			Assert.InRange(general.getValue(t) / first.getValue(t), 0.99, 1.01);
			general.setParameters(2e9, 1.0, 1e12, 1.001);
			// setParameters doubles n0 to 2e9, so the general order curve becomes about twice the
			// first order curve, which stays at 1e9.
			Assert.InRange(general.getValue(t) / first.getValue(t), 1.98, 2.02);
		}

		[Fact]
		public void GeneralApproximationKeepsItsTailWhereTheFirstStepOvershoots()
		{
			TempData tempData = new TempData(10, 300, 30);
			TLglow glow = new TLglowGA(1e10, 0.8, 1e14, 0.1, 1e8, tempData);
			// n falls from 3.6e7 at 0.9 s to 1.3e7 at 1.05 s
			Assert.InRange(glow.getValue(1.0), 2.6e8, 3.1e8);
			// The far end of the heating must not give NaN either.
			Assert.False(double.IsNaN(glow.getValue(30)));
		}

		[Fact]
		public void OtherModelsFollowANewN0()
		{
			TempData tempData = new TempData(2, 300, 100);
			TLglow changed = new TLglowGA2(1e9, 1.0, 1e12, 0.5, 1e11, 0.5, tempData);
			// The curve is evaluated before setParameters, so a stale value from that call would
			// show up in the comparison with the fresh instance.
			changed.getValue(50);
			changed.setParameters(2e9, 1.0, 1e12, 0.5, 1e11, 0.5);
			TLglow fresh = new TLglowGA2(2e9, 1.0, 1e12, 0.5, 1e11, 0.5, tempData);
			Assert.Equal(fresh.getValue(50), changed.getValue(50), 6);
		}

		[Fact]
		public void ExIsContinuousWhereItsSeriesTakesOver()
		{
			// (1+x)^(1/x) on both sides of the series' bound 0.01.
			Assert.Equal(Math.Pow(1.00999, 1 / 0.00999), TLmath.Ex(0.00999), 6);
			Assert.Equal(Math.Pow(1.01001, 1 / 0.01001), TLmath.Ex(0.01001), 6);
			// At 0 the limit of (1+x)^(1/x) is e.
			Assert.Equal(Math.E, TLmath.Ex(0), 9);
		}

		[Fact]
		public void FtOfAnArbitraryProfileMatchesTheLinearIntegral()
		{
			TempData linear = new TempData(2, 300, 100);
			TempData arbitrary = new TempData(2, 300, 100);
			// The same linear profile, now held as nodes, is integrated the arbitrary way.
			arbitrary.convertLinear2Random();
			Assert.Equal(HeatingMethod.Random, arbitrary.getHeatingMethod());
			double a = linear.ft(1e12, 1.0, 50), b = arbitrary.ft(1e12, 1.0, 50);
			// Both ways of computing ft at 50 s agree within 2%.
			Assert.InRange(b / a, 0.98, 1.02);
		}

		[Fact]
		public void ProfileReadFromXmlUnderAnotherCultureGivesItsOwnFt()
		{
			// The decimals 20.5 and 300.5 change form under a culture whose decimal separator is a
			// comma.
			TempData written = new TempData(new double[] { 0, 20.5, 50 }, new double[] { 300.5, 360, 400 });
			TempData read = new TempData(2, 300, 100);
			read.convertLinear2Random();
			// ft is computed once before reading, so the last check shows that the read profile's
			// ft comes from the new nodes.
			read.ft(1e12, 1.0, 40);
			Parameter parameter = new Parameter(1.5, 0.5, 2.5, false);
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			XmlDocument doc = new XmlDocument();
			try
			{
				// Writing happens under de-DE, while reading at the end happens under the test's
				// own culture.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				doc.AppendChild(doc.CreateElement("saved"));
				doc.DocumentElement.AppendChild(written.ToXML(doc));
				doc.DocumentElement.AppendChild(parameter.ToXML(doc));
			}
			finally
			{
				// Restored in finally so that a failure here does not leave de-DE for later tests
				// on this thread.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
			read.setFromXML((XmlElement)doc.DocumentElement.FirstChild);
			Parameter again = new Parameter(0);
			again.setParameter((XmlElement)doc.DocumentElement.LastChild);
			Assert.Equal(1.5, again.val);
			Assert.Equal(300.5, read.getTemp(0));
			Assert.Equal(written.ft(1e12, 1.0, 40), read.ft(1e12, 1.0, 40), 9);
		}

		[Fact]
		public void CheckLinearitySortsProfilesByTheirScatter()
		{
			double[] time = { 0, 10, 20, 30, 40, 50 };
			TempData linear = new TempData(time, new double[] { 300, 320, 340, 360, 380, 400 });
			linear.checkLinearity();
			Assert.Equal(HeatingMethod.Linear, linear.getHeatingMethod());
			// Temperatures rise 20 K every 10 s, so the fitted rate is 2 and the start is 300.
			Assert.Equal(2, linear.getBeta(), 6);
			Assert.Equal(300, linear.getTemp0(), 6);

			// Scatter of about 1 K around the line gives QuasiLinear.
			TempData quasi = new TempData(time, new double[] { 300, 321, 339, 361, 379, 400 });
			quasi.checkLinearity();
			Assert.Equal(HeatingMethod.QuasiLinear, quasi.getHeatingMethod());

			TempData random = new TempData(time, new double[] { 300, 350, 330, 390, 360, 400 });
			random.checkLinearity();
			Assert.Equal(HeatingMethod.Random, random.getHeatingMethod());
			// A profile that falls and rises is Random and is read node to node: halfway between
			// 330 at 20 s and 390 at 30 s gives 360.
			Assert.Equal(360, random.getTemp(25), 6);
		}

		[Fact]
		public void ProfileNodesChangeOnlyWhenEditableAndInside()
		{
			TempData tempData = new TempData(2, 300, 100);
			// A profile that cannot be edited refuses the node with -1.
			Assert.Equal(-1, tempData.insertOnePoint(50, 350));
			tempData.setIsEditable(true);
			int node = tempData.insertOnePoint(50, 350);
			// The new node sits between the start node 0 and the end node, so it gets index 1.
			Assert.Equal(1, node);
			Assert.Equal(HeatingMethod.Random, tempData.getHeatingMethod());
			Assert.Equal(350, tempData.getTemp(50), 6);
			Assert.Equal(node, tempData.getNodeNum(50));
			// Time 100 is the end of the heating, not inside it, so the node is refused.
			Assert.Equal(-1, tempData.insertOnePoint(100, 400));
			tempData.deleteNode(0);
			tempData.deleteNode(2);
			// Deleting node 0 or node 2, the end nodes, leaves all 3 nodes.
			Assert.Equal(3, tempData.getDataList().Count);
			tempData.deleteNode(node);
			// With the middle node gone, the line is straight again: 300 + 2 * 50 = 400.
			Assert.Equal(400, tempData.getTemp(50), 6);
		}

		[Fact]
		public void ParameterScalingIsInvertedOnBothScales()
		{
			Parameter log = new Parameter(10, 1, 100, true);
			// Log scale over 1 to 100: log10(10) / log10(100) = 0.5, and 0.25 maps back to
			// 10^(0.25 * 2) = sqrt(10).
			Assert.Equal(0.5, log.getRegulatedValue(), 9);
			log.setValRegVal(0.25);
			Assert.Equal(Math.Sqrt(10), log.val, 9);
			Parameter linear = new Parameter(2, 1, 5, false);
			// Linear scale: (2 - 1) / (5 - 1) = 0.25, and 1.5 maps back to 1 + 1.5 * 4 = 7, past
			// the range maximum of 5.
			Assert.Equal(0.25, linear.getRegulatedValue(), 9);
			linear.setValRegVal(1.5);
			Assert.Equal(7, linear.val, 9);
		}

		[Fact]
		public void GlowDataKeepsItsCurveThroughXml()
		{
			double[][] curve = Helpers.FirstOrderCurve(1.0, 1e12, 1e9, 2);
			GlowData glow = new GlowData(new Exposure(0), curve[0], curve[1], new TempProtocol(true, 2, true, 300, 500));
			glow.Tag = "sample";
			// A second glow with a three-node profile that falls in the middle, so a Random
			// heating method also goes through the XML.
			GlowData random = new GlowData(new Exposure(0), new double[] { 0, 10, 20 }, new double[] { 300, 330, 320 },
				new double[] { 1, 2, 3 }, new TempProtocol());

			foreach(GlowData original in new GlowData[] { glow, random })
			{
				XmlDocument doc = new XmlDocument();
				GlowData read = new GlowData(new Exposure(0), new TempData(new TempProtocol()));
				// setFromXML takes the protocol by ref; it starts as null here.
				TempProtocol tp = null;
				read.setFromXML(original.ToXML(doc), ref tp);
				Assert.Equal(original.Tag, read.Tag);
				Assert.Equal(original.getTempData().getHeatingMethod(), read.getTempData().getHeatingMethod());
				Assert.Equal(original.getNumData(), read.getNumData());
				for(int i = 0; i < read.getNumData(); i++)
				{
					Assert.Equal(original.getTime()[i], read.getTime()[i], 6);
					Assert.Equal(original.getIntensity()[i], read.getIntensity()[i], 6);
				}
			}
		}
	}
}

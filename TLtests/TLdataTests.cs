/*
 * Tests Composer's bookkeeping without any window. It covers how free parameters are packed into
 * unknowns, the fit error, how added glow data are grouped into data sets and exposures, and what
 * removing a data set drops. It also checks the XML round trip and export, loading a material into
 * a simulation, kinetic model names and conversions, and how the modified flag moves between a
 * data set and the composer.
 */
using System;
using System.Collections;
using System.Xml;
using TLdata;
using TLftn;
using Xunit;

namespace TLtests
{
	public class TLdataTests
	{
		[Fact]
		public void UnknownsArePackedInTheirFixedOrder()
		{
			Composer composer = Helpers.FittingComposer(0);
			// Freeing NOISE makes the instrument give one unknown; resetUnknowns rebuilds the
			// array, and the expected order names paramArray[0] for it.
			composer.instrument.paramArray[(int)Instrument.Param.NOISE].isFixed = false;
			composer.resetUnknowns();
			Trap trap = (Trap)composer.material.trapList[0];
			Parameter n0 = (Parameter)((Exposure)composer.exposureList[0]).n0List[0];
			// E first, then the instrument, then the other trap parameters, then n0.
			Parameter[] order = { trap.param[0], composer.instrument.paramArray[0], trap.param[1], n0 };
			Assert.Equal(order.Length, composer.unknowns.Length);
			for(int i = 0; i < order.Length; i++)
			{
				Assert.Same(order[i], composer.getUnknownParameter(i));
				Assert.Equal(i, composer.getUnknownOrder(order[i]));
				// The array holds regulated values, not raw ones.
				Assert.Equal(order[i].getRegulatedValue(), composer.unknowns[i], 9);
			}
			// An index past the end gives null, and a parameter that is not free gives -1.
			Assert.Null(composer.getUnknownParameter(order.Length));
			Assert.Equal(-1, composer.getUnknownOrder(composer.instrument.paramArray[1]));
		}

		[Fact]
		public void FitErrorIsZeroAtTheTrueParametersAndGrowsAway()
		{
			Composer composer = Helpers.FittingComposer(0);
			// At the true parameters the error is almost zero; unknowns[0] is E, so moving it by
			// 0.05 regulated units raises the error above 0.1.
			Assert.True(composer.getAllError() < 1e-3);
			double[] moved = (double[])composer.unknowns.Clone();
			moved[0] += 0.05;
			Assert.True(composer.getErrWithSetPrm(moved) > 0.1);
		}

		[Fact]
		public void AddDataGroupsByExposureAndTemperature()
		{
			Composer composer = Helpers.NewComposer();
			Exposure first = new Exposure(0);
			composer.addData(Helpers.Glow(first, 1.0, 2));
			composer.addData(Helpers.Glow(first, 1.1, 2));
			// Glows with the same Exposure instance and the same heating rate share one data set.
			Assert.Single(composer.treatmentList);
			Assert.Equal(2, ((Treatment)composer.treatmentList[0]).dataList.Count);
			composer.addData(Helpers.Glow(first, 1.0, 5));
			composer.addData(Helpers.Glow(new Exposure(0), 1.0, 2));
			// Trace: (first, rate 2) holds two glows, (first, rate 5) is a second set, and a new
			// Exposure instance with rate 2 is a third. That gives 3 sets and 2 exposures, even
			// though both exposures were built with 0.
			Assert.Equal(3, composer.treatmentList.Count);
			Assert.Equal(2, composer.exposureList.Count);
		}

		[Fact]
		public void RemoveTreatmentDropsItsExposureOnlyWhenUnused()
		{
			Composer composer = Helpers.FittingComposer(0);
			Exposure shared = (Exposure)composer.exposureList[0];
			composer.addData(Helpers.Glow(shared, 1.0, 5));
			composer.addData(Helpers.Glow(new Exposure(1), 1.0, 2));
			// E, s and one n0 make 3 unknowns; the new Exposure(1) adds its own n0, giving 4.
			Assert.Equal(4, composer.unknowns.Length);
			composer.removeTreatment((Treatment)composer.treatmentList[1]);
			// The rate 5 set is gone, but its exposure is still used by set 0, so both exposures
			// stay.
			Assert.Equal(2, composer.exposureList.Count);
			composer.removeTreatment((Treatment)composer.treatmentList[1]);
			Assert.Single(composer.exposureList);
			Assert.Same(shared, composer.exposureList[0]);
			// The Exposure(1) set is now at index 1; removing it drops that exposure and its n0,
			// which leaves 3 unknowns.
			Assert.Equal(3, composer.unknowns.Length);
		}

		[Fact]
		public void AnalysisKeepsItsValuesThroughXmlAndExportsPeakRows()
		{
			Composer composer = Helpers.FittingComposer(0.05);
			((Exposure)composer.exposureList[0]).tag = "beta source";
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(composer.ToXML(doc, false));
			Composer read = Helpers.NewComposer();
			read.setFromXML(doc.DocumentElement);
			XmlDocument again = new XmlDocument();
			again.AppendChild(read.ToXML(again, false));
			// Writing what was read gives the same XML text, so nothing is lost or reordered on
			// the way through.
			Assert.Equal(doc.OuterXml, again.OuterXml);
			Assert.Equal(composer.getAllError(), read.getAllError(), 6);

			XmlDocument export = new XmlDocument();
			XmlElement result = composer.ToXML(export, true);
			XmlNodeList rows = result.SelectNodes("treatment/peakdata");
			// Export adds peak rows: one for the single trap, and 101 more to match the 101
			// points.
			Assert.Equal(1 + 101, rows.Count);
			Assert.Equal("Peak 1", rows[0].SelectSingleNode("peak").InnerText);
		}

		[Fact]
		public void MaterialWithoutDataMakesAnEditableSimulation()
		{
			Composer source = Helpers.FittingComposer(0);
			XmlDocument doc = new XmlDocument();
			XmlElement material = source.material.ToXML(doc);
			Composer composer = Helpers.NewComposer();
			composer.setMaterialFromXML(material);
			Treatment simulation = (Treatment)Assert.Single(composer.treatmentList);
			// A material with no data gives one simulation set whose profile can be edited, with
			// one function for the one trap.
			Assert.True(simulation.tempData.getIsEditable());
			Assert.Single(simulation.functionList);
			// E, s and the new exposure's n0 are all free.
			Assert.Equal(3, composer.unknowns.Length);
			// The new exposure's n0 comes last among the unknowns.
			Assert.Equal(composer.unknowns.Length, composer.getUnknownOrder(((Exposure)composer.exposureList[0]).n0List[0] as Parameter) + 1);
		}

		[Fact]
		public void KineticModelNamesReadBackAndUnknownTextIsFullIteration()
		{
			foreach(KineticModel model in Enum.GetValues(typeof(KineticModel)))
				Assert.Equal(model, Trap.getKineticModel(Trap.getKineticModelStr(model)));
			// A string that is no model's name gives FI.
			Assert.Equal(KineticModel.FI, Trap.getKineticModel("something else"));
		}

		[Fact]
		public void ChangingTheModelKeepsEnergyAndFrequency()
		{
			Trap trap = new Trap(KineticModel.GOK, 1.2);
			trap.param[1].val = 3e11;
			trap.changeKineticModel(KineticModel.GA);
			Assert.Equal(KineticModel.GA, trap.kineticModel);
			Assert.Equal(1.2, trap.param[0].val);
			Assert.Equal(3e11, trap.param[1].val);
			Assert.Equal("s", trap.param[1].tag);
			// E and s carry over from GOK to GA, and GA has 4 parameters.
			Assert.Equal(4, trap.getNumParameters());

			// b 1.5 becomes R 10^(1.5 - 2.2) and comes back as b 1.5
			Trap order = new Trap(KineticModel.GOK, 1.2);
			order.changeKineticModel(KineticModel.FI);
			// 10^(1.5 - 2.2) = 10^-0.7, about 0.1995.
			Assert.Equal(Math.Pow(10, -0.7), order.param[2].val, 9);
			order.changeKineticModel(KineticModel.GOK);
			Assert.Equal(1.5, order.param[2].val, 9);
		}

		[Fact]
		public void ModifiedDataSetMarksTheComposerUntilCleared()
		{
			Composer composer = Helpers.FittingComposer(0);
			Assert.False(composer.IsModified);
			((Treatment)composer.treatmentList[0]).IsModified = true;
			// Marking one data set marks the composer.
			Assert.True(composer.IsModified);
			composer.IsModified = false;
			// Clearing the composer clears its data sets too.
			Assert.False(((Treatment)composer.treatmentList[0]).IsModified);
			Assert.False(composer.IsModified);
		}
	}
}

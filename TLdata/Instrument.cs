/*
 * Holds three instrument parameters and turns a model glow value into a measured value. All three
 * start fixed, so they add nothing to Composer's unknowns until one is freed. getMeasVal adds the
 * noise level to the acceptance times the glow value plus the blackbody term; with the defaults
 * this is 0 + 0.01 × (TL + rad).
 */
using System;
using System.Xml;

namespace TLdata
{
	//************** Instrument ********************//
	public class Instrument
	{// change to public class 2005/06/02
		/// <summary>
		/// Indexes of paramArray: noise level, acceptance, blackbody radiation.
		/// </summary>
		public enum Param { NOISE = 0, CALIBRATION = 1, BACKGROUND = 2 }

		public TLftn.Parameter[] paramArray;
		//*********************************************/
		public Instrument()
		{
			// The array size is fixed at three and indexed as in Param; only the noise level is
			// set to a linear scale here.
			paramArray = new TLftn.Parameter[3];
			paramArray[0] = new TLftn.Parameter(0.0);
			paramArray[0].isLogScale = false;
			paramArray[0].minVal = -50;
			paramArray[0].maxVal = 500;
			paramArray[0].lowerVal = -1000;
			paramArray[0].upperVal = 2000;
			paramArray[0].tag = "Noise Level";
			paramArray[0].isFixed = true;

			paramArray[1] = new TLftn.Parameter(0.01);
			paramArray[1].minVal = 0.001;
			paramArray[1].maxVal = 10;
			paramArray[1].lowerVal = 1E-10;
			paramArray[1].upperVal = 1E+10;
			paramArray[1].tag = "Acceptance";
			paramArray[1].isFixed = true;

			paramArray[2] = new TLftn.Parameter(1.0);
			paramArray[2].minVal = 0.001;
			paramArray[2].maxVal = 1000;
			paramArray[2].lowerVal = 1E-05;
			paramArray[2].upperVal = 1E+05;
			paramArray[2].tag = "Blackbody Radiation";
			paramArray[2].isFixed = true;
		}
		public override string ToString()
		{
			return "" + paramArray[0] + paramArray[1];
		}

		public XmlElement ToXML(XmlDocument doc)
		{
			XmlElement elem = doc.CreateElement("instrument");
			for(int i=0;i<paramArray.Length;i++)
				elem.AppendChild(paramArray[i].ToXML(doc));
			return elem;
		}

		public void setFromXML(XmlElement instrumentElement)
		{
			XmlNodeList list = instrumentElement.SelectNodes("parameter");
			// Parameter elements are applied in document order to positions 0, 1 and 2; more than
			// three would run past the array.
			for(int i=0; i<list.Count; i++) {
				paramArray[i].setParameter((XmlElement)list.Item(i));
			}
		}
		public  double getRadVal(double tempVal)
		{
			// Scales linearly with the blackbody parameter and rises with temperature through the
			// exponential factor.
			return  paramArray[2].val * 1E+29 * Math.Exp(-28800/tempVal);			
		}

		public double getMeasVal(double TLVal, double tempVal)
		{
			return paramArray[0].val + paramArray[1].val * (TLVal+getRadVal(tempVal));
		}
	

	}
}

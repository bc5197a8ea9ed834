/*
 * Holds one numeric model value with its fitting range, and converts it between raw form, a 0-to-1
 * regulated form, a tab-separated text line and an XML element. minVal and maxVal span the
 * regulated mapping, while lowerVal and upperVal are stored outer bounds that no method here
 * reads. isLogScale chooses whether the mapping works on logarithms. All fields are public, so
 * callers may change them directly, and the copy constructor and setParameter(Parameter) copy all
 * eight.
 */
using System;

namespace TLftn {
	public class Parameter {
		public bool isFixed;
		public double val;
		public double minVal;
		public double maxVal;

		public bool isLogScale;
		public double lowerVal;
		public double upperVal;
		public string tag;
		
		//valからデフォルトの範囲を自動的に決定してしまう留意せよ
		public Parameter(double val) {
			this.isFixed = false;
			this.val = val;
			this.minVal = val/100;
			this.maxVal = val *100;
			this.lowerVal = val/100000;
			this.upperVal = val *10000;
			this.isLogScale = true;
			this.tag = "";
		}
		/// <summary>
		/// lowerVal and upperVal widen the given range a hundredfold each way.
		/// </summary>
		public Parameter(double val, double minVal, double maxVal, bool isLogScale) {
			this.isFixed = false;
			this.val = val;
			this.minVal = minVal;
			this.maxVal = maxVal;
			this.lowerVal = minVal / 100;
			this.upperVal = maxVal * 100;
			this.isLogScale = isLogScale;
			this.tag = "";
		}

		public Parameter(double val, double minVal, double maxVal,
			double lowerVal, double upperVal,
			bool isLogScale, string tag) {
				this.isFixed = false;
				this.val = val;
				this.minVal = minVal;
				this.maxVal = maxVal;
			this.isLogScale = isLogScale;
			this.lowerVal = lowerVal;
			this.upperVal = upperVal;
			this.tag = tag;
		}

		public Parameter(Parameter param) {
			this.isFixed = param.isFixed;
			this.val = param.val;
			this.minVal = param.minVal;
			this.maxVal = param.maxVal;
			this.isLogScale = param.isLogScale;
			this.lowerVal = param.lowerVal;
			this.upperVal = param.upperVal;
			this.tag = param.tag;
		}

		/// <summary>
		/// Leaves isFixed, lowerVal, upperVal and tag unchanged.
		/// </summary>
		public void setParameter(double val, double minVal, double maxVal, bool isLogScale) {
			this.val = val;
			this.minVal = minVal;
			this.maxVal = maxVal;
			this.isLogScale = isLogScale;
		}

		/// <summary>
		/// Clears isFixed, so a parameter that was fixed becomes free again.
		/// </summary>
		public void setParameter(double val, double minVal, double maxVal, 
			double lowerVal, double upperVal,
			bool isLogScale, string tag) {
				this.isFixed = false;
				this.val = val;
				this.minVal = minVal;
				this.maxVal = maxVal;
			this.isLogScale = isLogScale;
			this.lowerVal = lowerVal;
			this.upperVal = upperVal;
			this.tag = tag;
		}


		public void setParameter(Parameter param) {
			this.isFixed = param.isFixed;
			this.val = param.val;
			this.minVal = param.minVal;
			this.maxVal = param.maxVal;
			this.isLogScale = param.isLogScale;
			this.lowerVal = param.lowerVal;
			this.upperVal = param.upperVal;
			this.tag = param.tag;
		}

		//0->1に規格化した
		public double getRegulatedValue() {
			// In log scale, with min 1, max 100 and val 10, this gives ln10/ln100 = 0.5. Values
			// outside minVal..maxVal give results outside 0..1, since nothing clamps them.
			if (isLogScale) return (Math.Log(val) - Math.Log(minVal)) / (Math.Log(maxVal) - Math.Log(minVal));
			else return (val - minVal) / (maxVal - minVal);
		}

		/// <summary>
		/// Inverse of getRegulatedValue: with min 1 and max 100 in log scale, regVal 0.5 gives
		/// exp(0.5·ln100) = 10.
		/// </summary>
		public void setValRegVal(double regVal) {
			double maxV, minV;
			if (isLogScale) {
				maxV = Math.Log(maxVal);
				minV = Math.Log(minVal);
				val = Math.Exp(regVal * (maxV - minV) + minV);
			}
			else {
				maxV = maxVal;
				minV = minVal;
				val = regVal * (maxV - minV) + minV;
			}
		}

		/// <summary>
		/// Writes tag, Fixed or Iter, val, minVal, maxVal and Log or Linear, tab-separated and
		/// ending in CRLF. Numbers use the current culture.
		/// </summary>
		public override string ToString() {
			string isFixedStr = isFixed ? "Fixed" : "Iter";
			string isLogScaleStr = isLogScale ? "Log" : "Linear";
			return tag + "\t" + isFixedStr + "\t" + val + "\t" + minVal + "\t" + maxVal + "\t" + isLogScaleStr + "\r\n";
		}
		//こんどは読み込みのためにStringから変数を作成

		public void setParameter(string str) {
			// Reads fields 1 to 4 of a line in the ToString layout and ignores tag and scale. A
			// short or unparsable line stops at the failing field, and the fields set before it
			// keep their new values.
			string[] strArray = str.Split('\t');
			try {
				this.isFixed = strArray[1].Equals("Fixed");
				this.val = Convert.ToDouble(strArray[2]);
				this.minVal = Convert.ToDouble(strArray[3]);
				this.maxVal = Convert.ToDouble(strArray[4]);
			} catch (Exception) {
			}
		}

		public void setParameter(System.Xml.XmlElement paramElement) {
			bool isTempFixed = false;
			// isFixed becomes true only when the attribute text is exactly True, which is the form
			// ToXML writes.
			for (int i = 0; i < paramElement.Attributes.Count; i++) {
				System.Xml.XmlAttribute att = paramElement.Attributes[i];
				if (att.Name == "isFixed" && att.InnerText == "True") isTempFixed = true;
			}
			this.val = Convert.ToDouble(paramElement.SelectSingleNode("val").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			this.minVal = Convert.ToDouble(paramElement.SelectSingleNode("minVal").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			this.maxVal = Convert.ToDouble(paramElement.SelectSingleNode("maxVal").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			this.isFixed = isTempFixed;
		}

		/// <summary>
		/// Writes val, minVal and maxVal as child elements in invariant culture, plus tag, isFixed
		/// and isLogScale attributes. The XML reader takes back only the three values and isFixed.
		/// </summary>
		public System.Xml.XmlElement ToXML(System.Xml.XmlDocument doc) {
			System.Xml.XmlElement paramElement = doc.CreateElement("parameter");
			System.Xml.XmlElement valElement = doc.CreateElement("val");
			valElement.InnerText = val.ToString(System.Globalization.CultureInfo.InvariantCulture);
			System.Xml.XmlElement minValElement = doc.CreateElement("minVal");
			minValElement.InnerText = minVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
			System.Xml.XmlElement maxValElement = doc.CreateElement("maxVal");
			maxValElement.InnerText = maxVal.ToString(System.Globalization.CultureInfo.InvariantCulture);

			//リスト作成
			paramElement.AppendChild(valElement);
			paramElement.AppendChild(minValElement);
			paramElement.AppendChild(maxValElement);
			paramElement.SetAttribute("tag", tag);
			paramElement.SetAttribute("isFixed", "" + isFixed);
			paramElement.SetAttribute("isLogScale", "" + isLogScale);
			return paramElement;
		}

	}
}

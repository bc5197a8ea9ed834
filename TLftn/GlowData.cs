/*
 * Holds one TL glow curve as intensities paired with elapsed times, together with the Exposure and
 * the TempData that maps time to heating temperature. Temperature-indexed input is turned into
 * times through the heating rate, while time-indexed input is handed to TempData, whose linearity
 * check may send it back through the temperature path. setFromXML and ToXML move the curve to and
 * from a "glow" element. setGraph builds the axes that plotGraph then fills, so setGraph has to
 * run before plotGraph.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Globalization;
using TLgraph;

namespace TLftn
{
	/// <summary>
	///   TL測定結果のデータを保持するクラス
	/// </summary>
	public class GlowData
	{
		private Exposure exposure;
		private TempData tempData;
		
		/// <summary>
		/// Elapsed seconds for each intensity sample, index-aligned with TLintensity.
		/// </summary>
		private double[] mTimeArray;
		private double[] TLintensity;
		private TempProtocol tempProtocol;
		/// <summary>
		/// Span of the heating run in seconds; in the fixed-range linear case it can exceed the
		/// last sample time.
		/// </summary>
		private double measureTime;
		private int numData;
		private double average;
		private string tag = "";

		private string filePath = "";


		// GUI部にかかわるパラメータ
		private Graph2D g2D;
		private Axis xAxis, yAxis, yAxisR;
		private bool isDrawTempData;

		public string Tag
		{
			set
			{
				tag = value;
			}
			
			get
			{
				return tag;
			}
		}


		public string FilePath
		{
			set
			{
				filePath = value;
			}
			
			get
			{
				return filePath;
			}
		}
				

		/// <summary>
		/// 照射条件と温度データからTL結果データを生成する
		/// </summary>
		/// <param name="exposure">照射条件</param>
		/// <param name="tempData">TL測定時の温度＝時刻の条件</param>
		public GlowData(Exposure exposure, TempData tempData)
		{
			// No arrays are set here, so numData stays 0 and getTime and getIntensity return null
			// until data is loaded.
			this.exposure = exposure;
			this.tempData = tempData;
			numData = 0;
			average = 0;
		}





		/// <summary>
		/// 昇温加熱によるTL結果データを生成する
		/// 引数に照射条件、温度と強度の配列、加熱方法を受け取る
		/// </summary>
		/// <param name="exposure">照射条件</param>
		/// <param name="tempArray">温度の配列</param>
		/// <param name="glowArray">強度の配列</param>
		/// <param name="tempProtocol">TL測定時の最大最小温度、昇温速度の条件</param>
		public GlowData(Exposure exposure, double[] tempArray, double[] glowArray, TempProtocol tempProtocol)
		{
			this.tempProtocol = tempProtocol;
			this.exposure = exposure;

			// The protocol is stored before this call because the conversion reads its beta and
			// range.
			setLinearFromTempIntensity(tempArray, glowArray);
		}

		/// <summary>
		/// 加熱方法、さまざまなタイムに対する温度を定めた
		/// TLメーターの場合のTL測定結果データを生成する。
		/// 引数に照射条件,時刻、温度、強度の配列、加熱方法を受け取る
		/// </summary>
		/// <param name="exposure">照射条件</param>
		/// <param name="timeArray">時刻の配列</param>
		/// <param name="tempArray">温度の配列</param>
		/// <param name="glowArray">強度の配列</param>
		/// <param name="tempProtocol">TL測定時の最大最小温度、昇温速度の条件</param>
		public GlowData(Exposure exposure, double[] timeArray, double[] tempArray, double[] glowArray, TempProtocol tempProtocol)
		{
			this.tempProtocol = tempProtocol;
			this.exposure = exposure;

			setRandomFromTimeTempIntensity(timeArray, tempArray, glowArray);
		}

		/// <summary>
		/// 配列とTL測定条件からTL測定結果のデータを生成する関数
		/// </summary>
		/// <param name="tempArray">温度の配列</param>
		/// <param name="glowArray">強度の配列</param>
		private void setLinearFromTempIntensity(double[] tempArray, double[] glowArray)
		{
			// At least one sample is needed, since the first and last temperatures are read
			// directly.
			numData = tempArray.Length;
			double beta = tempProtocol.beta;
			mTimeArray = new double[numData];
			double temp0, tempEnd;

			// A fixed range is widened to cover the data but never narrowed: protocol 300 to 500 K
			// with data from 290 to 480 K gives temp0 290 and tempEnd 500.
			if(tempProtocol.isFixedRange)
			{
				temp0 = tempProtocol.tempStart;
				tempEnd = tempProtocol.tempEnd;
				if(temp0 > tempArray[0])
					temp0 = tempArray[0];
				if(tempEnd < tempArray[numData - 1])
					tempEnd = tempArray[numData - 1];
				
			}
			else	// TL測定データからTL測定条件を逆算する場合
			{
				temp0 = tempArray[0];
				tempEnd = tempArray[numData - 1];
			}

			for(int i = 0; i < numData; i++)
			{
				// Time is measured from temp0 along the ramp: with beta 2 and temp0 300, a sample
				// at 400 K sits at 50 s.
				mTimeArray[i] = (tempArray[i] - temp0) / beta;
			}
			measureTime = (tempEnd - temp0) / beta;

			// The caller's intensity array is kept by reference, not copied.
			TLintensity = glowArray;
			
			// A fresh linear TempData replaces any earlier one, so the stored profile matches
			// these times.
			tempData = new TempData(beta, temp0, measureTime);
			calcAverage();
		}


		// 時刻、温度、TL強度の配列からTL測定結果のデータを設定する関数
		private void setRandomFromTimeTempIntensity(double[] timeArray, double[] tempArray, double[] glowArray)
		{
			tempData = new TempData(timeArray, tempArray);
			// The caller's time array is used as given; it is replaced if the profile turns out
			// linear below.
			mTimeArray = timeArray;

			TLintensity = glowArray;
			numData = timeArray.Length;
			measureTime = timeArray[numData - 1] - timeArray[0];

			// The fit may reclassify the profile; only a Linear result reruns the
			// temperature-based path, which first writes the fitted beta into this instance's
			// TempProtocol (possibly the object the caller passed to setFromXML) and then rebuilds
			// times, measureTime and TempData from the temperatures.
			tempData.checkLinearity();
			
			if(tempData.getHeatingMethod() == HeatingMethod.Linear)
			{
				tempProtocol.beta = tempData.getBeta();
				setLinearFromTempIntensity(tempArray, glowArray);
			}
			
			calcAverage();
		}
	
		// 準線形加熱のTL測定結果のデータを設定する関数
		private void setQuasiLinearFromTimeTempIntensity(double[] timeArray, double[] tempArray, double[] glowArray)
		{
			// Quasi-linear input takes the same path as arbitrary input; TempData's own fit
			// decides the final heating method.
			setRandomFromTimeTempIntensity(timeArray, tempArray, glowArray);
		}

		// TL結果の平均値を取得する関数
		private void calcAverage()
		{
			double total = 0;
			for(int i = 0; i < TLintensity.Length; i++)
			{
				total += TLintensity[i];
			}

			// An empty intensity array divides zero by zero and leaves average as NaN.
			average = total / TLintensity.Length;
		}

		public double getAverage()
		{
			return average;
		}

		public Exposure getExposure()
		{
			return exposure;
		}

		public TempData getTempData()
		{
			return tempData;
		}

		public int getNumData()
		{
			return numData;
		}

		public double[] getTime()
		{
			return mTimeArray;
		}

		public double[] getIntensity()
		{
			return TLintensity;
		}

		public TempProtocol getTempProtocol()
		{
			return tempProtocol;
		}
		
		/// <summary>
		/// TLの測定結果などを保存するxmlファイルの
		/// glowタグのXMLエレメントから、新しくGlowDataクラスの
		/// オブジェクトを作成するのに必要な情報を取り出す関数
		/// </summary>
		/// <param name="glowElement">glowタグのXMLエレメント</param>
		/// <param name="tempProtocol">TL測定時の最大最小温度、昇温速度の条件</param>
		public void setFromXML(XmlElement glowElement, ref TempProtocol tempProtocol)
		{
			
			tag = glowElement.GetAttribute("tag");
			filePath = glowElement.GetAttribute("filePath");

			XmlElement glowDataElement = (XmlElement)glowElement.SelectSingleNode("glowData");

			HeatingMethod hMethod = HeatingMethod.Linear;
			string hMethodStr = glowDataElement.GetAttribute("heatingMethod");
			// The attribute holds the enum member name; a missing or unknown value falls back to
			// Random.
			if(hMethodStr == ""+HeatingMethod.Linear)
				hMethod = HeatingMethod.Linear;
			else if(hMethodStr == ""+HeatingMethod.QuasiLinear)
				hMethod = HeatingMethod.QuasiLinear;
			else
				hMethod = HeatingMethod.Random;
			
			string dataType = "temp:glow";

			// Defaults come from a new TempProtocol and are overridden only by attributes present
			// on glowData.
			TempProtocol tempProtocol2 = new TempProtocol();
			double beta = tempProtocol2.beta;
			double tempStart = tempProtocol2.tempStart;
			double tempEnd = tempProtocol2.tempEnd;
			// Only a tempStart attribute marks the range as fixed; tempEnd alone does not.
			bool isFixedRange = false;

			for(int i = 0; i < glowDataElement.Attributes.Count; i++)
			{
				XmlAttribute xmlAttribute = glowDataElement.Attributes[i];
				if(xmlAttribute.Name == "dataType")
					dataType = xmlAttribute.InnerText;
				else if(xmlAttribute.Name == "heatingRatio")
					beta = Convert.ToDouble(xmlAttribute.InnerText, CultureInfo.InvariantCulture);
				else if(xmlAttribute.Name == "tempStart")
				{
					tempStart = Convert.ToDouble(xmlAttribute.InnerText, CultureInfo.InvariantCulture);
					isFixedRange = true;
				}
				else if(xmlAttribute.Name == "tempEnd")
					tempEnd = Convert.ToDouble(xmlAttribute.InnerText, CultureInfo.InvariantCulture);
			}

			// With no protocol from the caller, one is built from the attributes, and a
			// fixed-range one is copied back through ref so the caller can pass it on later calls,
			// where it takes precedence over each element's own attributes.
			if(tempProtocol == null)
			{
				this.tempProtocol= new TempProtocol(true, beta, isFixedRange, tempStart, tempEnd);
				if(isFixedRange)
					tempProtocol = new TempProtocol(this.tempProtocol);


			}
			else
				this.tempProtocol = tempProtocol;

			XmlNodeList dataList = glowDataElement.SelectNodes("data");
			
			// A method and dataType that do not match, such as Linear with time:temp:glow, load no
			// samples and leave the arrays unset.
			if(hMethod == HeatingMethod.Linear)
			{
				if(dataType == "temp:glow")
				{
					double[] tempArray = new double[dataList.Count];
					double[] glowArray = new double[dataList.Count];
					for(int i = 0; i < dataList.Count; i++)
					{
						XmlElement glowData = (XmlElement)dataList.Item(i);
						// Each data row must hold a k (temperature) and an i (intensity) child.
						tempArray[i] = Convert.ToDouble(glowData.SelectSingleNode("k").InnerText, CultureInfo.InvariantCulture);
						glowArray[i] = Convert.ToDouble(glowData.SelectSingleNode("i").InnerText, CultureInfo.InvariantCulture);
					}
					setLinearFromTempIntensity(tempArray, glowArray);
				}
			}
			else if(hMethod == HeatingMethod.Random || hMethod == HeatingMethod.QuasiLinear)
			{
				if(dataType == "time:temp:glow")
				{
					double[] timeArray = new double[dataList.Count];
					double[] tempArray = new double[dataList.Count];
					double[] glowArray = new double[dataList.Count];

					for(int i = 0; i < dataList.Count; i++)
					{
					    XmlElement glowData = (XmlElement)dataList.Item(i);
						timeArray[i] = Convert.ToDouble(glowData.SelectSingleNode("t").InnerText, CultureInfo.InvariantCulture);
						tempArray[i] = Convert.ToDouble(glowData.SelectSingleNode("k").InnerText, CultureInfo.InvariantCulture);
						glowArray[i] = Convert.ToDouble(glowData.SelectSingleNode("i").InnerText, CultureInfo.InvariantCulture);
					}
					if(hMethod == HeatingMethod.Random)
						setRandomFromTimeTempIntensity(timeArray, tempArray, glowArray);
					else
						setQuasiLinearFromTimeTempIntensity(timeArray, tempArray, glowArray);
				}
			}

		}
		
		public XmlElement ToXML(XmlDocument doc)
		{
			XmlElement glowElement = doc.CreateElement("glow");
			glowElement.SetAttribute("tag", tag);
			glowElement.SetAttribute("filePath", filePath);

			XmlElement glowDataElement = doc.CreateElement("glowData");
			// The method written is TempData's current one, which after the linearity fit can
			// differ from what was read.
			glowDataElement.SetAttribute("heatingMethod", ""+tempData.getHeatingMethod());

			double[] timeArray = getTime();
			if(tempData.getHeatingMethod() == HeatingMethod.Linear)
			{
				glowDataElement.SetAttribute("dataType", "temp:glow");
				glowDataElement.SetAttribute("heatingRatio", tempData.getBeta().ToString(CultureInfo.InvariantCulture));

				// fixedな最大最小温度を設定した時
				if(tempProtocol.isFixedRange)
				{
					glowDataElement.SetAttribute("tempStart", tempProtocol.tempStart.ToString(CultureInfo.InvariantCulture));
					glowDataElement.SetAttribute("tempEnd", tempProtocol.tempEnd.ToString(CultureInfo.InvariantCulture));
				}

				for(int i = 0; i < numData; i++)
				{
					XmlElement rowElement = doc.CreateElement("data");

					XmlElement tempElement = doc.CreateElement("k");
					XmlElement glowElement2 = doc.CreateElement("i");

					// Temperatures are recomputed from the stored times through TempData rather
					// than taken from the input array.
					tempElement.InnerText = tempData.getTemp(timeArray[i]).ToString(CultureInfo.InvariantCulture);
					glowElement2.InnerText = TLintensity[i].ToString(CultureInfo.InvariantCulture);

					rowElement.AppendChild(tempElement);
					rowElement.AppendChild(glowElement2);
					glowDataElement.AppendChild(rowElement);
				}
			}
			else
			{
				// QuasiLinear also records the fitted rate as heatingRatio, which setFromXML reads
				// for any method.
				if(tempData.getHeatingMethod() == HeatingMethod.QuasiLinear)
					glowDataElement.SetAttribute("heatingRatio", tempData.getBeta().ToString(CultureInfo.InvariantCulture));

				glowDataElement.SetAttribute("dataType", "time:temp:glow");
				for(int i = 0; i < numData; i++)
				{
					XmlElement rowElement = doc.CreateElement("data");

					XmlElement timeElement = doc.CreateElement("t");
					XmlElement tempElement = doc.CreateElement("k");
					XmlElement glowElement2 = doc.CreateElement("i");

					timeElement.InnerText = timeArray[i].ToString(CultureInfo.InvariantCulture);
					tempElement.InnerText = tempData.getTemp(timeArray[i]).ToString(CultureInfo.InvariantCulture);

					glowElement2.InnerText = TLintensity[i].ToString(CultureInfo.InvariantCulture);

					rowElement.AppendChild(timeElement);
					rowElement.AppendChild(tempElement);
					rowElement.AppendChild(glowElement2);
					glowDataElement.AppendChild(rowElement);
				}
			}

			glowElement.AppendChild(glowDataElement);

			return glowElement;
		}
		
		// GUI側のglowtabにて、測定結果と温度の変化が見えるグラフを設定するための関数
		public void setGraph(Graph2D g2D, bool isDrawTempData)
		{
			this.g2D = g2D;
			this.isDrawTempData = isDrawTempData;

			// Previous data sets and axes are removed first so repeated calls do not stack plots.
			g2D.detachDataSets();
			g2D.detachAxes();
			g2D.setMarkers(new Markers(997));

			xAxis = g2D.createAxis(Axis.BOTTOM);
			
			xAxis.setTitleText("Time (sec)");
			xAxis.setTitleFont(new Font("TimesRoman", 11, FontStyle.Bold));
			xAxis.setLabelFont(new Font("Helvetica", 9, FontStyle.Regular));

			yAxis = g2D.createAxis(Axis.LEFT);
			yAxis.setTitleText("TL Intensity");
			yAxis.setTitleFont(new Font("TimesRoman", 11, FontStyle.Bold));
			yAxis.setLabelFont(new Font("Helvetica", 9, FontStyle.Regular));

			// The right axis exists only when temperatures are drawn; plotGraph checks the same
			// flag before using it.
			if(isDrawTempData)
			{
				yAxisR = g2D.createAxis(Axis.RIGHT);
	
				yAxisR.setTitleText("Temperature (K)");
				yAxisR.setTitleFont(new Font("TimesRoman", 11, FontStyle.Bold));
				yAxisR.setLabelColor(Color.Red);
				yAxisR.setLabelFont(new Font("Helvetica", 9, FontStyle.Regular));
			}

			plotGraph();
		}

		public void plotGraph()
		{
			double[] points;
			DataSet dataSet;

			int num = getNumData();
			if(num > 0)
			{
				// Points are interleaved x,y pairs: two samples give [t0, I0, t1, I1].
				points = new double[2 * num];
				for(int i = 0; i < num; i++)
				{
					points[i * 2] = getTime()[i];
					points[i * 2 + 1] = getIntensity()[i];
				}

				dataSet = g2D.loadDataSet(points, num);

				dataSet.lineStyle = DataSet.NOLINE;
				dataSet.marker = 8;
				dataSet.markerScale = 2;
				dataSet.markerPen = new Pen(Color.Navy, 1);

				xAxis.attachDataSet(dataSet);
				yAxis.attachDataSet(dataSet);
			}

			
			if(isDrawTempData)
			{
				// A linear profile is drawn as one straight segment: temp0 300, beta 2 and
				// measureTime 100 give (0, 300) to (100, 500).
				if(tempData.getHeatingMethod() == HeatingMethod.Linear)
				{
					points = new double[4];
					points[0] = 0;
					points[1] = tempData.getTemp0();
					points[2] = tempData.getMeasureTime();
					points[3] = tempData.getTemp0() + tempData.getBeta() * tempData.getMeasureTime();
					dataSet = g2D.loadDataSet(points, 2);
				}
				else // HeatingMethod.QuasiLinear || HeatingMethod.Random
				{
					// Other profiles draw TempData's own time-temperature points.
					num = tempData.getDataList().Count;
					points = new double[2 * num];
					for(int i = 0; i < num; i++)
					{
						PointD pointD = (PointD)tempData.getDataList()[i];
						points[i * 2] = pointD.X;
						points[i * 2 + 1] = pointD.Y;
					}

					dataSet = g2D.loadDataSet(points, num);
				}
				
				dataSet.lineStyle = DataSet.LINE;
				dataSet.linePen = new Pen(System.Drawing.Color.Red, 2);

				xAxis.attachDataSet(dataSet);
				yAxisR.attachDataSet(dataSet);
			}	
				
			g2D.PrepareGraphicBuffer();
		}
	}
}

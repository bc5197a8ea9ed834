/*
 * Describes how temperature rises with elapsed time during a TL measurement, either as a straight
 * ramp (beta, temp0, measureTime) or as time-sorted points with linear interpolation between them.
 * checkLinearity fits a least-squares line to the points and may relabel them Linear or
 * QuasiLinear, which switches ft, and for Linear also getTemp, to the fitted ramp. ft integrates
 * TLmath.Boltzman over time: in closed form through an exponential integral for ramps, and for
 * point data from a lazily built table over E and time. Point edits work only while isEditable is
 * set, and each one invalidates that table.
 */
using System;
using System.Xml;
using System.Collections;
using System.Globalization;

namespace TLftn
{
	/// <summary>
	///   TL測定時の加熱方法のタグの種類を
	/// 格納するenum
	/// </summary>
	public enum HeatingMethod 
	{
		/// <summary>
		/// XML stores the member names, so renaming a member changes the file format.
		/// </summary>
		Random = 0,
		Linear,
		QuasiLinear
	}

/// <summary>
/// TL測定時の時刻と加熱温度の関係を保持するクラス
/// </summary>
	public class TempData
	{
		// 加熱方法, 場所の名称を格納する変数
		private HeatingMethod heatingMethod;
		private string tag = "";
		
		/// <summary>
		/// Gates getNodeNum, deleteNode, insertOnePoint and changeOneNode; while false they return
		/// -1 or do nothing.
		/// </summary>
		private bool isEditable = false;

		// 線形昇温の時に必要な変数
		private double beta;
		private double temp0;
		private double measureTime;

		// 曲線昇温の時に必要な変数
		private ArrayList dataList;

		// ft関数の計算を効率的にやっていくために必要な変数
		private double[,] intArray = new double[numEp +1, numTp + 1];
		/// <summary>
		/// Width of one time step of the ft table, measureTime / numTp.
		/// </summary>
		private double Tinterval;
		/// <summary>
		/// The initializer reads the static numEp, which is set before any instance exists, giving
		/// 2.5 / 100 = 0.025 eV per step.
		/// </summary>
		private double Einterval = 2.5 / numEp;
		/// <summary>
		/// Together with Einterval the table covers E from 0.5 to 3.0.
		/// </summary>
		private double Estart = 0.5;
		/// <summary>
		/// False whenever the points change; ft rebuilds the table on its next Random-method call.
		/// </summary>
		private bool isMadeIntArray = false;
		private static int numEp = 100;
		// ft関数のシンプソン法の数値積分に使われる分割数
		private static int numTp = 50;

		/// <summary>
		/// 測定位置のタグを外部から設定、取得する関数、これはプロパティ関数
		/// </summary>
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
		
		/// <summary>
		/// 線形昇温に必要な変数をセットアップするコンストラクタ
		/// </summary>
		/// <param name="beta">昇温速度</param>
		/// <param name="temp0">昇温開始温度</param>
		/// <param name="measureTime">昇温に費やす時間</param>
		public TempData(double beta, double temp0, double measureTime)
		{
			dataList = new ArrayList(5);
			setTempData(beta, temp0, measureTime);
		}

		// 線形昇温に必要な変数をセットアップする関数
		private void setTempData(double beta, double temp0, double measureTime)
		{
			heatingMethod = HeatingMethod.Linear;

			this.beta = beta;
			this.temp0 = temp0;
			this.measureTime = measureTime;
			Tinterval = measureTime / numTp;

			dataList.Clear();
			dataList.Add(new PointD(0, this.temp0));
			// A ramp keeps only its two end points in dataList, the list that edits and
			// interpolation start from.
			dataList.Add(new PointD(this.measureTime, this.temp0 + this.measureTime * this.beta));
		}

		/// <summary>
		/// 昇温開始温度、終了温度、昇温時の速度情報が定められた
		/// TempProtocolから直接線形昇温に必要な変数をセットアップするコンストラクタ
		/// </summary>
		/// <param name="tempProtocol">昇温開始温度、終了温度、昇温時の速度情報</param>
		public TempData(TempProtocol tempProtocol)
		{
			heatingMethod = HeatingMethod.Linear;
			beta = tempProtocol.beta;
			temp0 = tempProtocol.tempStart;
			// Run length follows from the range: 300 to 500 K at beta 2 gives 100 s.
			measureTime = (tempProtocol.tempEnd - tempProtocol.tempStart) / tempProtocol.beta;
			Tinterval = measureTime / numTp;

			dataList = new ArrayList(5);
			dataList.Add(new PointD(0, temp0));
			dataList.Add(new PointD(measureTime, temp0 + measureTime * beta));
		}
		
		// 線形昇温ではないタイプの加熱方法に対応したい時に使う
		/// <summary>
		/// 曲線昇温に必要な変数をセットアップするコンストラクタ
		/// </summary>
		/// <param name="timeArray">測定時間を指定した配列</param>
		/// <param name="tempArray">加熱温度を指定した配列</param>
		public TempData(double[] timeArray, double[] tempArray)
		{
			dataList = new ArrayList(5);
			setTempData(timeArray, tempArray);
		}

		/// <summary>
		/// 曲線昇温に必要な変数ををセットアップする関数
		/// </summary>
		/// <param name="timeArray">測定時間を指定した配列</param>
		/// <param name="tempArray">加熱温度を指定した配列</param>
		private void setTempData(double[] timeArray, double[] tempArray)
		{
			// Point data always starts as Random; only checkLinearity relabels it.
			heatingMethod = HeatingMethod.Random;
			dataList.Clear();
			for(int i = 0; i < timeArray.Length; i++)
				dataList.Add(new PointD(timeArray[i], tempArray[i]));
			
			// Times must ascend: measureTime uses the first and last, and getTemp's binary search
			// relies on the order.
			measureTime = timeArray[timeArray.Length - 1] - timeArray[0];
			Tinterval = measureTime / numTp;
			isMadeIntArray = false;
		}
		
		/// <summary>
		/// 曲線昇温に必要な変数が格納された配列に対して
		/// 線形昇温の時の計算を行い、線型昇温かを判定する関数
		/// </summary>
		public void checkLinearity()
		{
			if(heatingMethod == HeatingMethod.Linear)
				return;

			double xave = 0.0, yave = 0.0;
			int num = dataList.Count;

			// At least three points are needed because the residual spread divides by num - 2.
			if(num <= 2)
				return ;

			int i;
			PointD pointD;

			for(i = 0; i < num; i++)
			{
				pointD = (PointD)dataList[i];
				xave += pointD.X;
				yave += pointD.Y;
			}
			xave /= num;
			yave /= num;

			double vxx = 0, vxy = 0;
			for(i = 0; i < num; i++)
			{
				pointD = (PointD)dataList[i];
				double dx, dy;
				dx = pointD.X - xave;
				dy = pointD.Y - yave;
				vxx += dx * dx;
				vxy += dx * dy;
			}

			// The least-squares slope is the covariance over the variance of time.
			double rbeta = vxy / vxx;
			double rtemp0 = yave - rbeta * xave;
			double sd = 0.0;
			for(int j = 0; j < num; j++)
			{
				double df = ((PointD)dataList[j]).Y - (rtemp0 + rbeta * ((PointD)dataList[j]).X);
				sd += df * df;
			}

			// standard deviation
			sd = Math.Sqrt(sd / (num-2));
			// Under 0.1 the profile counts as Linear, under 2 as QuasiLinear; otherwise it stays
			// Random and beta and temp0 keep their old values.
			if(sd < 0.1)
				heatingMethod = HeatingMethod.Linear;
			else if(sd < 2)
				heatingMethod = HeatingMethod.QuasiLinear;
			else
				return;

			beta = rbeta;
			// temp0 is the fitted temperature at the first point's time; getTemp for Linear and ft
			// for both ramps then use temp0 + beta * time.
			temp0 = rtemp0 + rbeta * ((PointD)dataList[0]).X;
		}

		/// <summary>
		/// 線形昇温に必要な変数から、曲線昇温で使われる
		/// 時刻と温度の配列を作る関数
		/// </summary>
		public void convertLinear2Random()
		{
			if(heatingMethod != HeatingMethod.Linear)
				return ;

			heatingMethod = HeatingMethod.Random;
			dataList.Clear();
			// Samples the ramp at 101 points; measureTime 100 gives one point per second.
			for(int i = 0; i <= 100; i++)
			{
				double time = measureTime / 100 * i;
				dataList.Add(new PointD(time, temp0 + beta * time));
			}

			isMadeIntArray = false;
		}

		/// <summary>
		/// temp.formで加熱温度をさまざまなタイムに対して変更するときに
		/// 指定された時間になんらかの値があるかを判定し、その値を取得する関数
		/// </summary>
		/// <param name="timeValue">指定された時間</param>
		/// <returns>指定された時間にあるノードの番号、ない場合は-1を返す</returns>
		public int getNodeNum(double timeValue)
		{
			if(!isEditable)
				return -1;

			// Times within 0.01 of 0 or of measureTime are rejected, so points at 0 or at
			// measureTime cannot be picked.
			if(timeValue <= 0.01 || timeValue >= measureTime - 0.01)
				return -1;

			// あるかどうかを調べる。

			for(int i = 0; i < dataList.Count; i++)
			{
				PointD pointD = ((PointD)dataList[i]);
				double time = pointD.X;

				// Matches any point within the 0.001 tolerance of isNear; the first match wins.
				if(isNear(time, timeValue))
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// temp.formで加熱温度をさまざまなタイムに対して変更するときに
		/// 情報を消す。
		/// </summary>
		/// <param name="index">指定された時間にある情報</param>
		public void deleteNode(int index)
		{
			if(!isEditable)
				return;

			// The first and last points are never removed, keeping the profile's span.
			if(index <= 0 || index >= dataList.Count - 1)
				return;

			dataList.RemoveAt(index);
			isMadeIntArray = false;
		}

		/// <summary>
		/// 指定された時間に配列の値を加えたり、既に値が入っていたら修正し、
		/// 指定された時間における配列の要素番号を返す関数
		/// </summary>
		/// <param name="insertTimeValue">指定された時間</param>
		/// <param name="tempVal">指定された時間に入れる温度</param>
		/// <returns>指定された時間に追加する、また既にある場合に修正する
		/// 配列の要素の番号</returns>
		public int insertOnePoint(double insertTimeValue, double tempVal)
		{
			int newNumber = -1;

			if(!isEditable)
				return newNumber;

			if(insertTimeValue <= 0.01 || insertTimeValue >= measureTime - 0.01)
				return newNumber;

			// Inserting switches getTemp to interpolating dataList, even for a former ramp.
			heatingMethod = HeatingMethod.Random;

			for(int i = 0; i < dataList.Count; i++)
			{
				PointD pointD = ((PointD)dataList[i]);
				double time = pointD.X;

				if(isNear(time, insertTimeValue))
				{
					pointD.Y = tempVal;
					isMadeIntArray = false;
					return i;
				}
				
				// The first later point gives the insertion index, keeping times sorted: with
				// points at 0, 10 and 20, inserting 15 lands at index 2.
				if(time > insertTimeValue)
				{
					newNumber = i;
					break;
				}
			}
			
			dataList.Insert(newNumber, new PointD(insertTimeValue, tempVal));
			isMadeIntArray = false;
			return newNumber;

		}

		/// <summary>
		/// 曲線昇温の時に指定された配列の要素番号の値を修正する関数
		/// </summary>
		/// <param name="index">指定された配列の要素番号</param>
		/// <param name="tempVal">加熱温度</param>
		public void changeOneNode(int index, double tempVal)
		{
			if(!isEditable)
				return;

			// Unlike deleteNode, this also accepts the two end points.
			if(index < 0 || index >= dataList.Count)
				return;

			PointD pointD = (PointD)dataList[index];
			pointD.Y = tempVal;
			isMadeIntArray = false;
		}
			
		/// <summary>
		/// 加熱温度をを変更できているかどうかのフラグを変更する関数
		/// </summary>
		/// <param name="isEditable">変更できているかどうか</param>
		public void setIsEditable(bool isEditable)
		{
			this.isEditable = isEditable;
		}

		/// <summary>
		/// 加熱温度をを変更できているかどうかのフラグを返す関数
		/// </summary>
		/// <returns>変更できているかどうか</returns>
		public bool getIsEditable()
		{
			return isEditable;
		}

		/// <summary>
		/// 加熱温度を返す関数
		/// ------
		/// 線形昇温の場合は単純に 温度＝初期温度＋線形昇温速度＊時刻
		/// で計算できるが、そうでない場合は加熱温度とタイムの配列をもとに加熱温度を計算する
		/// </summary>
		/// <param name="time">指定された時刻</param>
		/// <returns>指定された時刻における加熱温度</returns>
		public double getTemp(double time)
		{
			switch(heatingMethod)
			{
				case HeatingMethod.Linear:
					return temp0 + beta * time;
				case HeatingMethod.Random:
				case HeatingMethod.QuasiLinear:
					// binary search
					int num0 = 0;
					int num1 = dataList.Count - 1;

					// Times outside the points are clamped to the first or last temperature.
					if(time <= ((PointD)dataList[num0]).X)
						return ((PointD)dataList[0]).Y;
					else if(time >= ((PointD)dataList[num1]).X)
						return ((PointD)dataList[num1]).Y;

					// Invariant: X[num0] < time < X[num1]; the loop ends when they are neighbours.
					while(num1 - num0 > 1)
					{
						int numHalf = num0 + (num1 - num0) / 2;
						if(time < ((PointD)dataList[numHalf]).X)
							num1 = numHalf;
						else if(time > ((PointD)dataList[numHalf]).X)
							num0 = numHalf;
						else
							return ((PointD)dataList[numHalf]).Y;
					}
					
					// Linear interpolation: (10 s, 300 K) and (20 s, 320 K) give 310 K at 15 s.
					return ((PointD)dataList[num0]).Y + 
						(((PointD)dataList[num1]).Y - ((PointD)dataList[num0]).Y)*
						(time - ((PointD)dataList[num0]).X)/
						(((PointD)dataList[num1]).X - ((PointD)dataList[num0]).X);
				default:
					break;
			}

			
			
			// Reached only for a value outside the three enum members.
			return 0.0;
		}
		
		/// <summary>
		/// 加熱温度を測定する時間を返す関数
		/// </summary>
		/// <returns>加熱温度を測定する時間</returns>
		public double getMeasureTime()
		{
			return measureTime;
		}
		
		/// <summary>
		/// 昇温開始温度を返す関数
		/// </summary>
		/// <returns>昇温開始温度</returns>
		public double getTemp0()
		{
			return temp0;
		}
		
		/// <summary>
		/// 昇温速度を返す関数
		/// </summary>
		/// <returns>昇温速度</returns>
		public double getBeta()
		{
			return beta;
		}
		
		/// <summary>
		/// 加熱方法のタグの種類を返す関数
		/// </summary>
		/// <returns>加熱方法のタグの種類</returns>
		public HeatingMethod getHeatingMethod()
		{
			return heatingMethod;
		}

		/// <summary>
		/// 曲線昇温で取ってきた値が入った配列を返す関数
		/// </summary>
		/// <returns>曲線昇温で取ってきた値が入った配列</returns>
		public ArrayList getDataList()
		{
			return dataList;
		}

		/// <summary>
		/// このクラスのオブジェクトと、指定されたオブジェクトが
		/// 同じメンバのものであるかを確かめる
		/// </summary>
		/// <param name="refData">比較対象になるデータ</param>
		/// <returns>比較対象となるオブジェクトに対して、加熱方法、昇温速度、
		/// 昇温開始温度、測定時間がほぼ同じなら真を返す。
		/// それ以外は偽を返す。</returns>
		public bool isSimilar(TempData refData)
		{
			// Point lists are not compared, only the method and the three ramp values, each within
			// 0.001.
			if(heatingMethod == refData.heatingMethod
				&& isNear(beta, refData.beta)
				&& isNear(temp0, refData.temp0)
				&& isNear(measureTime, refData.measureTime))
			{
				refData = this;
				return true;
			}
			else
				return false;
		}

		private bool isNear(double one, double other)
		{
			// Absolute tolerance, so 0.001 means the same for seconds, kelvin and rates.
			double dif = Math.Abs(one - other);
			if(dif < 0.001)
				return true;
			return false;
		}
		

		/// <summary>
		/// TLの測定結果などを保存するxmlファイルの
		/// 一部になる温度と時間に相当のXMLエレメントを返す関数
		/// </summary>
		/// <param name="doc">依存先のxmlドキュメント</param>
		/// <returns>温度と時間に相当のXMLエレメント</returns>
		public XmlElement ToXML(XmlDocument doc)
		{
			XmlElement tempDataElement = doc.CreateElement("tempData");
			tempDataElement.SetAttribute("tag", tag);
			tempDataElement.SetAttribute("heatingMethod", ""+heatingMethod);
			switch(heatingMethod)
			{
				// A ramp is saved as its three numbers only; dataList is not written.
				case HeatingMethod.Linear:
					XmlElement betaElement = doc.CreateElement("beta");
					XmlElement temp0Element = doc.CreateElement("temp0");
					XmlElement measureTimeElement = doc.CreateElement("measureTime");
					
					betaElement.InnerText = beta.ToString(CultureInfo.InvariantCulture);
					temp0Element.InnerText = temp0.ToString(CultureInfo.InvariantCulture);
					measureTimeElement.InnerText = measureTime.ToString(CultureInfo.InvariantCulture);

					tempDataElement.AppendChild(betaElement);
					tempDataElement.AppendChild(temp0Element);
					tempDataElement.AppendChild(measureTimeElement);
					break;

				case HeatingMethod.Random:
				case HeatingMethod.QuasiLinear:
					// Point data writes every point as a data row with t and k children, which
					// setFromXML reads back.
					for(int i = 0; i < dataList.Count; i++)
					{
						PointD pointD = (PointD)dataList[i];

						XmlElement rowElement = doc.CreateElement("data");

						XmlElement timeElement = doc.CreateElement("t");
						XmlElement tempElement = doc.CreateElement("k");

						timeElement.InnerText = pointD.X.ToString(CultureInfo.InvariantCulture);
						tempElement.InnerText = pointD.Y.ToString(CultureInfo.InvariantCulture);

						rowElement.AppendChild(timeElement);
						rowElement.AppendChild(tempElement);
						tempDataElement.AppendChild(rowElement);
					}

					break;
			}
			
			return tempDataElement;
		}

		/// <summary>
		/// TLの測定結果などを保存するxmlファイルの
		/// 一部になる温度と時間に相当のXMLエレメントから
		/// 温度と時間を取得する
		/// </summary>
		/// <param name="tempDataElement">依存先のxmlドキュメントのエレメント</param>
		public void setFromXML(XmlElement tempDataElement)
		{
			tag = tempDataElement.GetAttribute("tag");
			
			string strHeatingMethod = tempDataElement.GetAttribute("heatingMethod");

			if(strHeatingMethod == ""+HeatingMethod.Linear)
				heatingMethod = HeatingMethod.Linear;
			else if(strHeatingMethod == ""+HeatingMethod.QuasiLinear)
				heatingMethod = HeatingMethod.QuasiLinear;
			else 
				heatingMethod = HeatingMethod.Random;

			if(strHeatingMethod == ""+HeatingMethod.Linear)
			{
			    double beta2 = Convert.ToDouble(((XmlElement)tempDataElement.SelectSingleNode("beta")).InnerText, CultureInfo.InvariantCulture);
				double temp02 = Convert.ToDouble(((XmlElement)tempDataElement.SelectSingleNode("temp0")).InnerText, CultureInfo.InvariantCulture);
				double measureTime2 = Convert.ToDouble(((XmlElement)tempDataElement.SelectSingleNode("measureTime")).InnerText, CultureInfo.InvariantCulture);

				// Rebuilds the two end points from the stored ramp.
				setTempData(beta2, temp02, measureTime2);
			}
			else
			{
				// This local list of XML nodes shadows the dataList field.
				XmlNodeList dataList = tempDataElement.SelectNodes("data");

				double[] timeArray = new double[dataList.Count];
				double[] tempArray = new double[dataList.Count];

				for(int i = 0; i <dataList.Count; i++)
				{

					XmlElement doubleList = (XmlElement)dataList.Item(i);
					timeArray[i] = Convert.ToDouble(((XmlElement)doubleList.SelectSingleNode("t")).InnerText, CultureInfo.InvariantCulture);
					tempArray[i] = Convert.ToDouble(((XmlElement)doubleList.SelectSingleNode("k")).InnerText, CultureInfo.InvariantCulture);
				
				}
				// setTempData relabels the points Random, so the method read above survives only
				// through the fit below, which can also return Linear if the points fit within
				// 0.1.
				setTempData(timeArray, tempArray);
				// A quasi-linear profile gets its fitted beta and temp0 back from the points.
				if(strHeatingMethod == ""+HeatingMethod.QuasiLinear)
					checkLinearity();
			}

		}

		/// <summary>
		/// ft関数を計算する関数
		/// 線形昇温、準線形昇温の場合は指数積分で計算し、
		/// 曲線昇温の場合は事前に計算した積分配列を利用する。
		///</summary>
		/// <param name="s">頻度定数</param>
		/// <param name="E">活性化エネルギー(eV)</param>
		/// <param name="time">ft関数を適用する際に記録時間</param>
		/// <returns>時刻timeの際のft関数の値</returns>
		public double ft(double s, double E, double time)
		{
			// E over TLmath.BoltzmanConst, a temperature scale shared by both integrals.
			double duringBeta = E/TLmath.BoltzmanConst;
			switch(heatingMethod)
			{
				case HeatingMethod.Linear:
				case HeatingMethod.QuasiLinear:
					// Ramps integrate in closed form from temp0 to the current temperature;
					// QuasiLinear uses the fitted beta and temp0.
					double temp = temp0 + beta * time;
					return s / beta *duringBeta*(TLmath.IntegralExponential(temp/ duringBeta) 
						- TLmath.IntegralExponential(temp0/ duringBeta)); 
				case HeatingMethod.Random:
					if(!isMadeIntArray)
						makeIntArray();					
					// Table lookup: with measureTime 100, Tinterval is 2, so time 30 gives tnum 15
					// and t0 30.
					int tnum = Convert.ToInt32(Math.Floor(time / Tinterval));
					// E 1.23 gives enum0 29 and E0 1.225; E must be at least 0.5 and below 3.0,
					// and time at most measureTime, for both table columns to exist.
					int enum0 = Convert.ToInt32(Math.Floor((E - Estart) / Einterval));
					double t0 = Tinterval * tnum;
					double E0 = Estart + Einterval * enum0;
					// Tabulated integral up to t0 plus the remainder up to time, for each of the
					// two neighbouring E rows.
					double val1 = intArray[enum0, tnum] + intBoltzman(E0, t0, time);
					double val2 = intArray[enum0+1, tnum] + intBoltzman(E0+Einterval, t0, time);
					
					// Interpolates linearly in E between the two rows, then scales by s.
					return s * (val1 + (val2 - val1) * (E - E0)/Einterval);
			}
			return 0.0;
		}

		private void makeIntArray()
		{
			// 配列におけるEのインデックスごと
			for(int numE = 0; numE <= numEp; numE++)
			{
				double E = Estart + Einterval * numE;
				intArray[numE, 0] = 0;
				// 配列における時間のインデックスごと
				for(int numT = 1; numT <= numTp; numT++)
				{
					double startTime = Tinterval * (numT - 1);
					double endTime = Tinterval * numT;
					// Cumulative sums: intArray[e, n] holds the integral from time 0 to n *
					// Tinterval.
					intArray[numE, numT] = intArray[numE, numT-1] + intBoltzman(E, startTime, endTime);
				}
			}
			isMadeIntArray = true;
		}

		// 区間を8分割した数値積分で計算する関数
		private double intBoltzman(double E, double startTime, double endTime)
		{
			// Eight equal steps over the interval, so nine sample temperatures.
			double h = (endTime - startTime) / 8;
			double b0 = TLmath.Boltzman(E, getTemp(startTime));
			double b1 = TLmath.Boltzman(E, getTemp(startTime + h));
			double b2 = TLmath.Boltzman(E, getTemp(startTime + 2*h));
			double b3 = TLmath.Boltzman(E, getTemp(startTime + 3*h));
			double b4 = TLmath.Boltzman(E, getTemp(startTime + 4*h));
			double b5 = TLmath.Boltzman(E, getTemp(startTime + 5*h));
			double b6 = TLmath.Boltzman(E, getTemp(startTime + 6*h));
			double b7 = TLmath.Boltzman(E, getTemp(startTime + 7*h));
			double b8 = TLmath.Boltzman(E, getTemp(endTime));
			
			// The weights 4h/14175 times (989, 5888, -928, 10496, -4540, ...) are those of the
			// closed nine-point Newton-Cotes rule, symmetric about the middle sample.
			return h * 4 / 14175 * (989*b0 + 5888*b1 - 928*b2 + 10496*b3 - 4540*b4
				+ 989*b8 + 5888*b7 - 928*b6 + 10496*b5);
		}					
	}
}

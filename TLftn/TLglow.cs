using System;

namespace TLftn
{
	/// <summary>
	/// このアプリケーションのコアになるクラス,TL曲線を計算する。
	/// </summary>
	public abstract class TLglow
	{
		// returns a TL signal at a given time, Boltzman constant etc. are already applied
		// time is a elapsed time since measurement started

		protected double n0;
		protected double E;
		protected double s;
		protected TempData tempData;
		protected double calcTime;

		/// <summary>
		/// It starts true so that the first getValue always computes the array.
		/// </summary>
		protected bool isChanged = true;

		/// <summary>
		/// The samples include both ends, so the step is calcTime / 200.
		/// </summary>
		protected static int numArray = 201;  // at least two (2)
		protected double[] TLarray = new double[numArray]; // [0 cacTime]

		public TLglow(){}

		/// <summary>
		/// TL計算する配列の再計算が必要であることを
		/// 外部から指示するための関数。
		/// </summary>
		public void forceRecalStage()
		{
			isChanged = true;
		}

		/// <summary>
		///  TL計算する配列がTempDataクラスから得られる加熱方法や加熱温度の影響を受ける場合があるので、
		///  tempDataを設定する関数
		/// </summary>
		/// <param name="tempData">計算配列が加熱方法の影響を受ける度合いの情報が入ったクラス</param>
		public void setTemp(TempData tempData)
		{
			this.tempData = tempData;
			// setTemp must be called before getValue, since calcTime comes from here.
			calcTime = tempData.getMeasureTime();
			isChanged = true;
		}

		/// <summary>
		/// TLシミュレーションするために必要なパラメータを設定する関数
		/// </summary>
		/// <param name="n0">トラップ濃度</param>
		/// <param name="E">活性化エネルギー</param>
		/// <param name="s">頻度定数</param>
		public void setParameters(double n0, double E, double s)
		{
			setN0(n0);
			setE(E);
			setS(s);
		}

		/// <summary>
		/// TLシミュレーションの残りのパラメータセットのオーバーロードたち
		/// </summary>
		/// <param name="n0">トラップ濃度</param>
		/// <param name="E">活性化エネルギー</param>
		/// <param name="s">頻度定数</param>
		/// <param name="b">追加のパラメータ</param>
		public virtual void setParameters(double n0, double E, double s, double b)
		{
		}

		/// <summary>
		/// The base class ignores these overloads; a subclass must override them to use the extra
		/// parameters.
		/// </summary>
		public virtual void setParameters(double n0, double E, double s, double R, double N)
		{
		}

		public virtual void setParameters(double n0, double E, double s, double R, double N, double alpha)
		{
		}

		public virtual void setParameters(double n0, double E, double s, double R, double N, double Am, double m0, double nc0)
		{
		}

		private void setN0(double n0)
		{
			// The flag is set only on a real change, so setting the same values again skips the
			// recomputation.
			if(this.n0 != n0)
			{
				isChanged = true;
				this.n0 = n0;
			}
		}

		private void setE(double E)
		{
			if(this.E != E)
			{
				isChanged = true;
				this.E = E;
			}
		}

		private void setS(double s)
		{
			if(this.s != s)
			{
				isChanged = true;
				this.s = s;
			}
		}

		/// <summary>
		/// 計算済みのTL強度の配列と、
		/// 指定された時刻をもとに、TL強度を補間して返す関数 
		/// </summary>
		/// <param name="time">TL情報が知りたい時刻</param>
		/// <returns>時刻の時、計算すると、おおよそのTLの情報を返す</returns>
		public double getValue(double time)
		{
			if(isChanged)
				remakeTLarray();
			
			double val;

			double calcPerTime = calcTime / (numArray - 1);

			// With calcTime 100 the step is 0.5, so a time of 10.2 gives index 20 and ratio 0.2.
			int arrayNum = Convert.ToInt32(Math.Floor(time / calcPerTime));
			double ratio = time - calcPerTime * arrayNum;

			// numArray -1 = 200を超えていたら、配列の最後の要素を返す。
			if(arrayNum >= numArray - 1)
				return TLarray[numArray - 1];
			
			// 0 だったら配列の最初の要素を返す
			if(arrayNum <= 0)
				return TLarray[0];

			val = TLarray[arrayNum] * (calcPerTime - ratio) / calcPerTime +
				TLarray[arrayNum + 1] * ratio / calcPerTime;

			// A negative interpolated value is clamped to zero.
			if(val >= 0)
				return val;
			else
				return 0;
		}
		
		/// <summary>
		/// TLシミュレーションの計算をするときに、配列に
		/// 計算結果を入れるための関数
		/// </summary>
		protected abstract void remakeTLarray();

	}
}	//end of namespace

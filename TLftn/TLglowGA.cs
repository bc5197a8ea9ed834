/*
 * Computes a glow curve by solving g(n) = F(t) for the remaining n at each output time, where g is
 * gn and F is tempData.ft(s, E, t), then differencing n. Each step predicts from the previous
 * point using the slope gp and then refines by Newton iteration.
 */
using System;

namespace TLftn {
	public class TLglowGA : TLglow {
		private double R;
		private double N;

		public TLglowGA(double n0, double E, double s, double R, double N, TempData tempData) {
			setTemp(tempData);
			setParameters(n0, E, s);
			this.R = R;
			this.N = N;
		}

		public override void setParameters(double n0, double E, double s, double R, double N) {
			setParameters(n0, E, s);
			setR(R);
			setN(N);
		}

		private void setR(double R) {
			if (this.R != R) {
				isChanged = true;
				this.R = R;
			}
		}

		private void setN(double N) {
			if (this.N != N) {
				isChanged = true;
				this.N = N;
			}
		}

		protected override void remakeTLarray() {
			double tPitch = calcTime / (numArray - 1);
			double[] nm = new double[numArray];
			nm[0] = n0;
			TLarray[0] = 0;

			//最初の時点(0k)で発光してしまう場合
			bool isZero = false;
			// If g is not falling at n0, the whole curve stays zero.
			if (gp(nm[0]) >= 0) isZero = true;

			double startTemp = 0;
			for (int i = 1; i < numArray; i++) {
				if (isZero) {	//一度0になったら移り変わらない
					nm[i] = 0;
				} else {	//一度0でなかった場合
						//温度計算
					double th = tPitch * i;
					double temp = tempData.ft(s, E, th);
					//近似値計算
					nm[i] = nm[i - 1] + (temp - startTemp) / gp(nm[i - 1]);
					startTemp = temp;
					// A step past zero restarts from the last value, halved until g(n) reaches F(T),
					// so that Newton approaches the root from below.
					if (nm[i] <= 0) {
						nm[i] = nm[i - 1];
						while (gn(nm[i]) < temp) nm[i] /= 2;
					}
					//ニュートンラフソン反復収束法
					int nt = 0;
					double nmBefore;
					do {
						nt++;
						nmBefore = nm[i];
						nm[i] = nmBefore - (gn(nmBefore) - temp) / gp(nmBefore);
					} while (nt <= 15 && Math.Abs(nm[i] / nmBefore - 1) > 0.001);
					// Once less than one unit remains, n is treated as exhausted.
					if (nm[i] < 1) isZero = true;
				}
				TLarray[i] = -(nm[i] - nm[i - 1]) / tPitch;
			}
			isChanged = false;
		}

		//ニュートンラフソン法における、
		//f(x)=0のときのxを求めたい
		//g(n)=(R-1)ln(n/n0)+RN(1/n-1/n0)
		private double gn(double nx) {
			return (R - 1) * Math.Log(nx / n0) + R * N * (1 / nx - 1 / n0);
		}
		private double gp(double nx) {
			return (R - 1) / nx - R * N / nx / nx;
		}
	}
}

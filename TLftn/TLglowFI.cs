/*
 * Computes a glow curve by integrating three coupled quantities mm, nm and ncm forward in time
 * with fourth-order Runge–Kutta, and reports the rate at which mm falls. The five extra model
 * constants are kept here. Each setter marks the inherited isChanged flag only when its value
 * differs, and remakeTLarray clears the flag after refilling TLarray. Ftn2 gets the temperature at
 * any time from tempData.
 */
namespace TLftn {
	public class TLglowFI : TLglow {
		private double R;
		private double N;
		private double Am;
		private double m0;
		private double nc0;

		public TLglowFI(double n0, double E, double s, double R, double N, double Am, double m0, double nc0, TempData tempData) {
			setTemp(tempData);
			setParameters(n0, E, s);
			this.R = R;
			this.N = N;
			this.Am = Am;
			this.m0 = m0;
			this.nc0 = nc0;
		}

		public override void setParameters(double n0, double E, double s, double R, double N, double Am, double m0, double nc0) {
			setParameters(n0, E, s);
			setR(R);
			setN(N);
			setAm(Am);
			setM0(m0);
			setNc0(nc0);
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

		private void setAm(double Am) {
			if (this.Am != Am) {
				isChanged = true;
				this.Am = Am;
			}
		}

		private void setM0(double m0) {
			if (this.m0 != m0) {
				isChanged = true;
				this.m0 = m0;
			}
		}

		private void setNc0(double nc0) {
			if (this.nc0 != nc0) {
				isChanged = true;
				this.nc0 = nc0;
			}
		}

		protected override void remakeTLarray() {
			double lastMm;
			bool isZero = false;			//0になったかどうか
			// Each of the numArray-1 output intervals is split into 50 Runge–Kutta substeps. With
			// calcTime 100 and numArray 101, tPitch is 1 and thPitch is 0.02.
			double tPitch = calcTime / (numArray - 1);
			int no = 50;		//1刻み間の分割数			
			double thPitch = tPitch / no;
			
			double mm = m0, nm = n0, ncm = nc0;
			double th = 0;	//チャートの時間
			TLarray[0] = 0;
			for (int i = 1; i < numArray; i++) {
				if (isZero == false) {
					lastMm = mm;
					for (int j = 1; j <= no; j++) {
						//4次のルンゲクッタ法
						double k0m, k1m, k2m, k3m, k0n, k1n, k2n, k3n, k0c, k1c, k2c, k3c;
						k0m = thPitch * Ftn1(th, mm, nm, ncm);
						k0n = thPitch * Ftn2(th, mm, nm, ncm);
						k0c = thPitch * Ftn3(th, mm, nm, ncm);
						k1m = thPitch * Ftn1(th + thPitch / 2, mm + k0m / 2, nm + k0n / 2, ncm + k0c / 2);
						k1n = thPitch * Ftn2(th + thPitch / 2, mm + k0m / 2, nm + k0n / 2, ncm + k0c / 2);
						k1c = thPitch * Ftn3(th + thPitch / 2, mm + k0m / 2, nm + k0n / 2, ncm + k0c / 2);
						k2m = thPitch * Ftn1(th + thPitch / 2, mm + k1m / 2, nm + k1n / 2, ncm + k1c / 2);
						k2n = thPitch * Ftn2(th + thPitch / 2, mm + k1m / 2, nm + k1n / 2, ncm + k1c / 2);
						k2c = thPitch * Ftn3(th + thPitch / 2, mm + k1m / 2, nm + k1n / 2, ncm + k1c / 2);
						k3m = thPitch * Ftn1(th + thPitch, mm + k2m, nm + k2n, ncm + k2c);
						k3n = thPitch * Ftn2(th + thPitch, mm + k2m, nm + k2n, ncm + k2c);
						k3c = thPitch * Ftn3(th + thPitch, mm + k2m, nm + k2n, ncm + k2c);

						mm = mm + (k0m + 2 * k1m + 2 * k2m + k3m) / 6;
						nm = nm + (k0n + 2 * k1n + 2 * k2n + k3n) / 6;
						ncm = ncm + (k0c + 2 * k1c + 2 * k2c + k3c) / 6;

						//mm, nm, ncmはゼロより大きい
						if (mm < 0 || nm < 0 || ncm < 0) {
							// Once any quantity goes negative, integration stops and every later
							// point is zero.
							isZero = true;
							break;
						}
						th = th + thPitch;
					}
					// The output is the mean fall of mm per unit time over the interval, with
					// negative results clipped to zero.
					TLarray[i] = -(mm - lastMm) / tPitch;
					if (TLarray[i] < 0) TLarray[i] = 0;
				} else TLarray[i] = 0;
			}
			isChanged = false;
		}

		private double Ftn1(double tm, double mm, double nm, double ncm) {
			return -Am * mm * ncm;
		}

		private double Ftn2(double tm, double mm, double nm, double ncm) {
			double temp = tempData.getTemp(tm);
			// dn/dt = -s·n·Boltzman(E,T) + R·Am·(N-n)·nc. This is the only rate that depends on
			// temperature.
			return -s * nm * TLmath.Boltzman(E, temp) + R * Am * (N - nm) * ncm;
		}

		private double Ftn3(double tm, double mm, double nm, double ncm) {
			// Because dnc/dt = dm/dt - dn/dt, the quantity nc - m + n stays constant along the
			// solution.
			return Ftn1(tm, mm, nm, ncm) - Ftn2(tm, mm, nm, ncm);
		}
	}
}

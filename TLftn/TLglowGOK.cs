/*
 * Computes a glow curve in closed form from n0, E, s, b and tempData at evenly spaced times.
 */
using System;

namespace TLftn {
	public class TLglowGOK : TLglow {
		private double b;

		public TLglowGOK(double n0, double E, double s, double b, TempData tempData) {
			setTemp(tempData);
			setParameters(n0, E, s);
			this.b = b;
		}

		public override void setParameters(double n0, double E, double s, double b) {
			setParameters(n0, E, s);
			setB(b);
		}

		private void setB(double b) {
			if (this.b != b) {
				isChanged = true;
				this.b = b;
			}
		}

		protected override void remakeTLarray() {
			double tPitch = calcTime / (numArray - 1);

			for (int i = 0; i < numArray; i++) {
				double th = tPitch * i;
				double temp = tempData.getTemp(th);
				double fth = tempData.ft(s, E, th);
				double BFth = (b - 1) * fth;
				// Ex makes the divisor (1+(b-1)F)^(b/(b-1)), where F is tempData.ft, and keeps it
				// finite at b = 1.
				TLarray[i] = n0 * s * TLmath.Boltzman(E, temp) / Math.Pow(TLmath.Ex(BFth), b * fth);
			}
			isChanged = false;
		}
	}
}

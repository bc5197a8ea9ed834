/*
 * Provides static helpers for the glow models: the Boltzmann factor, a tabulated integral of
 * exp(-1/t), and (1+x)^(1/x) with a small-x series. The integral table is built once, on first
 * use, and kept in static fields shared by every caller.
 */
using System;

namespace TLftn {
	public class TLmath {
		public const double BoltzmanConst = 8.61738641488e-5;
		static double intInterval = 0.0001;
		const int numArrayIntBltz = 1200;
		static bool isMadeIntBltz = false;
		static double[] intBltz;

		public TLmath() {
		}

		public static double Boltzman(double Energy, double Temperature) {
			return Math.Exp(-Energy / Temperature / BoltzmanConst);
		}

		//bmExp
		//与えられた温度が高いとき、0.002よりも小さい場合、指数関数部分の計算が不可能になる
		private static double bmExp(double tau) {
			if (tau < 0) throw new ArgumentOutOfRangeException("Argument should be positive");
			// Below 0.002, exp(-1/tau) is under exp(-500), so it is returned as zero.
			if (tau < 0.002) return 0;
			else return Math.Exp(-1 / tau);
		}
		private static double intBmExp(double startV, double endV) {
			// Eight-panel closed Newton–Cotes rule over nine equally spaced points.
			double h = (endV - startV) / 8;
			double v0 = bmExp(startV + 0 * h);
			double v1 = bmExp(startV + 1 * h);
			double v2 = bmExp(startV + 2 * h);
			double v3 = bmExp(startV + 3 * h);
			double v4 = bmExp(startV + 4 * h);
			double v5 = bmExp(startV + 5 * h);
			double v6 = bmExp(startV + 6 * h);
			double v7 = bmExp(startV + 7 * h);
			double v8 = bmExp(endV);

			return h * 4 / 14175 * (989 * v0 + 5888 * v1 - 928 * v2 + 10496 * v3 - 4540 * v4
				+ 989 * v8 + 5888 * v7 - 928 * v6 + 10496 * v5);
		}
		public static double IntegralExponential(double tau) {
			if (tau < 0 || tau > (numArrayIntBltz - 1) * intInterval)
				throw new ArgumentOutOfRangeException("Argument should be positive");
			if (!isMadeIntBltz) {//積分値配列になければ
				intBltz = new double[numArrayIntBltz];
				intBltz[0] = 0;
				for (int i = 1; i < numArrayIntBltz; i++) {
					double start = (i - 1) * intInterval;
					double end = (i) * intInterval;
					intBltz[i] = intBltz[i - 1] + intBmExp(start, end);
				}
				isMadeIntBltz = true;
			}
			// Tabulated steps of 0.0001 cover tau up to 0.1199. For example, tau 0.00025 uses
			// intBltz[2] plus the integral from 0.0002 to 0.00025.
			int no = Convert.ToInt32(Math.Floor(tau / intInterval));
			return intBltz[no] + intBmExp(no * intInterval, tau);
		}

		// (1+x)^(1/x) : x=0のとき、除算になるので、近似
		public static double Ex(double x) {
			// Near zero, the series of ln(1+x)/x is used. x is first clamped to at least -0.9999
			// so the logarithm stays defined.
			if (x < -0.9999) x = -0.9999;
			if (Math.Abs(x) < 0.01)
				return Math.Exp(
					1 - x * (1.0 / 2 - x * (1.0 / 3 - x * (1.0 / 4 - x * (1.0 / 5 - x / 6)))));
			else return Math.Exp(Math.Log(1 + x) / x);
		}
	}
}

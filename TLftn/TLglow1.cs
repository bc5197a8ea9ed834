/*
 * Two models, first and second order, fill the shared TLarray with numArray intensities evenly
 * spaced over [0, calcTime], taking temperature and the ft integral from TempData; the base class
 * getValue then interpolates between these samples. Each constructor calls setTemp before
 * setParameters so calcTime is known first.
 */
using System;

namespace TLftn
{
	/// <summary>
	/// n(t) = n0*exp(-ft(E, t))
	/// L(t) = n0*s*exp(-E/kT)*exp(-ft(E, t))
	/// 1次反応速度論の場合
	///</summary>
	public class TLglow1OK : TLglow
	{
		public TLglow1OK(double n0, double E, double s, TempData tempData)
		{
			setTemp(tempData);
			setParameters(n0, E, s);
		}


		/// <summary>
		/// TL強度の配列を再計算する
		/// </summary>
		protected override void remakeTLarray()
		{
			// With calcTime 100 and numArray 201, samples fall every 0.5 s.
			double calcPerTime = calcTime / (numArray - 1);
			for(int i = 0; i < numArray; i++)
			{
				double time = calcPerTime * i;
				double temp = tempData.getTemp(time);
				double conver = tempData.ft(s, E, time);
				
				TLarray[i] = n0*s*TLmath.Boltzman(E, temp)*Math.Exp(-conver);				
			}
			isChanged = false;
		}
	}

	/// <summary>
	/// L(t) = n0*n0*s*exp(-E/kT)/(1+n0*ft(E, t))^2
	/// 2次反応速度論の場合
	/// </summary>
	public class TLglow2OK : TLglow
	{
		public TLglow2OK(double n0, double E, double s, TempData tempData)
		{
			setTemp(tempData);
			setParameters(n0, E, s);
		}

		protected override void remakeTLarray()
		{
			
			double calcPerTime = calcTime / (numArray - 1);
			for(int i = 0; i < numArray; i++)
			{
				double time = calcPerTime * i;
				double temp = tempData.getTemp(time);
				
				double conver = tempData.ft(s, E, time);

				double val = 1 + n0*conver;
				TLarray[i] = n0*n0*s*TLmath.Boltzman(E, temp) / val / val;
			}
			isChanged = false;
		}
	}
	
}

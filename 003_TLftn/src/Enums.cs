using System;

namespace TLftn {
	/// <summary>
	/// m1OK, m2OK, mGOK, mGA and mFI name the kinetic models.
	/// </summary>
	public enum KineticModel {
		m1OK,
		m2OK,
		mGOK,
		mGA,
		mFI
	}

	/// <summary>
	/// Heating schedules available for a run.
	/// </summary>
	public enum HeatingMethod {
		Random,
		Linear,
		QuasiLinear
	}
}

using System;

namespace TLftn {
	/// <summary>
	/// O1K, O2K, GOK, GA and FI name the kinetic models.
	/// </summary>
	public enum KineticModel {
		O1K,
		O2K,
		GOK,
		GA,
		FI
	}
}

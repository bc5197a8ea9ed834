/*
 * Holds a temperature-program setting: a rate beta, a start and end temperature, an isFixedRange
 * flag and an isAbsolute flag, all defaulting through field initialisers.
 */
namespace TLftn {
	public class TempProtocol {
		public bool isAbsolute = true;
		public double beta = 10;   ///[K s-1]  This means 10[K s-1]

		public bool isFixedRange = true;
		public double tempStart = 300;     //[K]
		public double tempEnd = 600;   //[K]

		public TempProtocol() { }
		/// <summary>
		/// Each single-argument constructor changes one field and keeps the other defaults.
		/// </summary>
		public TempProtocol(bool isFixedRange) {
			this.isFixedRange = isFixedRange;
		}
		public TempProtocol(double beta) {
			this.beta = beta;
		}
		public TempProtocol(bool isAbsolute, double beta,
			bool isFixedRange, double tempStart, double tempEnd) {
			this.isAbsolute = isAbsolute;
			this.beta = beta;
			this.isFixedRange = isFixedRange;
			this.tempStart = tempStart;
			this.tempEnd = tempEnd;
		}

		public TempProtocol(TempProtocol tempProtocol) {
			isAbsolute = tempProtocol.isAbsolute;
			beta = tempProtocol.beta;
			isFixedRange = tempProtocol.isFixedRange;
			tempStart = tempProtocol.tempStart;
			tempEnd = tempProtocol.tempEnd;
		}

		/// <summary>
		/// Overwrites all five fields in place, as the copy constructor does for a new instance.
		/// </summary>
		public void Copy(TempProtocol tempProtocol) {
			isAbsolute = tempProtocol.isAbsolute;
			beta = tempProtocol.beta;
			isFixedRange = tempProtocol.isFixedRange;
			tempStart = tempProtocol.tempStart;
			tempEnd = tempProtocol.tempEnd;
		}

	}
}

/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace TLftn {
	public class AnalConst {
		public AnalConst() {
		}
	}
}

/*
 * Mutable pair of double coordinates X and Y, set by the constructor.
 */
namespace TLftn {
	public class PointD {
		
		public PointD(double X, double Y) {
			this.X = X;
			this.Y = Y;
		}

		public double X;
		public double Y;
	}
}

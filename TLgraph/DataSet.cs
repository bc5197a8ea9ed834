using System.Drawing;

namespace TLgraph
{
	/// <summary>
	/// One curve of (x, y) pairs, drawn against the two axes it is attached to.
	/// </summary>
	public class DataSet
	{
		public const int NOLINE = 0;
		public const int LINE = 1;

		public int lineStyle = LINE;
		public Pen linePen = Pens.Black;
		/// <summary>
		/// 0 draws no marker; any other number picks a shape of the graph's Markers.
		/// </summary>
		public int marker = 0;
		public double markerScale = 1;
		public Pen markerPen = Pens.Black;
		/// <summary>
		/// When set, fills the area between the curve and the y axis' zero (or its bottom).
		/// </summary>
		public Brush fillBrush = null;

		internal double[] data;
		internal int n;
		internal Axis xAxis, yAxis;

		/// <summary>
		/// Copies n interleaved (x, y) pairs, so the caller may reuse its array.
		/// </summary>
		internal DataSet(double[] data, int n)
		{
			this.n = n;
			this.data = new double[2 * n];
			System.Array.Copy(data, this.data, 2 * n);
		}
	}
}

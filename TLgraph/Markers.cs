using System.Drawing;

namespace TLgraph
{
	/// <summary>
	/// The marker shapes that data sets pick by number: 1 square, 2 circle, 3 triangle,
	/// 4 diamond, 5 plus, 6 cross, 7 inverted triangle, 8 filled circle, 9 filled square,
	/// 10 filled diamond; other numbers wrap into this range.
	/// </summary>
	public class Markers
	{
		/// <summary>
		/// The callers pass the number of their marker set; every set draws the same shapes.
		/// </summary>
		public Markers(int setNumber)
		{
		}

		internal void draw(Graphics g, int marker, float x, float y, double scale, Pen pen)
		{
			float r = (float)(2 * scale);
			PointF[] triangle = { new PointF(x, y - r), new PointF(x + r, y + r), new PointF(x - r, y + r) };
			PointF[] inverted = { new PointF(x, y + r), new PointF(x + r, y - r), new PointF(x - r, y - r) };
			PointF[] diamond = { new PointF(x, y - r), new PointF(x + r, y), new PointF(x, y + r), new PointF(x - r, y) };
			Brush brush = new SolidBrush(pen.Color);
			switch((marker - 1) % 10 + 1)
			{
				case 1: g.DrawRectangle(pen, x - r, y - r, 2 * r, 2 * r); break;
				case 2: g.DrawEllipse(pen, x - r, y - r, 2 * r, 2 * r); break;
				case 3: g.DrawPolygon(pen, triangle); break;
				case 4: g.DrawPolygon(pen, diamond); break;
				case 5: g.DrawLine(pen, x - r, y, x + r, y); g.DrawLine(pen, x, y - r, x, y + r); break;
				case 6: g.DrawLine(pen, x - r, y - r, x + r, y + r); g.DrawLine(pen, x - r, y + r, x + r, y - r); break;
				case 7: g.DrawPolygon(pen, inverted); break;
				case 8: g.FillEllipse(brush, x - r, y - r, 2 * r, 2 * r); break;
				case 9: g.FillRectangle(brush, x - r, y - r, 2 * r, 2 * r); break;
				default: g.FillPolygon(brush, diamond); break;
			}
			brush.Dispose();
		}
	}
}

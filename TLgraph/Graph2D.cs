/*
 * Holds the data sets and axes of one chart and paints them from an offscreen bitmap. drawBuffer
 * does all the work in a fixed order: every axis gets its range, the present axes give their
 * margins, the plotting area follows from those margins, each axis gets its pixel span, and then
 * the background, grids, clipped data sets, frame and axis labels are drawn. Data sets are mapped
 * through Axis.getPixel, so their drawing is only correct after makeRange and setPixels have run
 * for the same pass. OnPaint draws the buffer again only when it is missing or the control's size
 * has changed; any other change needs PrepareGraphicBuffer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TLgraph
{
	/// <summary>
	/// The charting control: data sets drawn against a bottom axis and a left and a right axis.
	/// PrepareGraphicBuffer lays out and draws the whole chart into an offscreen buffer that
	/// painting shows.
	/// </summary>
	public class Graph2D : System.Windows.Forms.UserControl
	{
		private Color dataBackgroundColor = Color.White;
		private ArrayList axisList = new ArrayList();
		private ArrayList dataSetList = new ArrayList();
		private Markers markers = new Markers(0);
		private Bitmap buffer;

		public Graph2D()
		{
			// With UserPaint and AllPaintingInWmPaint, the background is not erased separately and
			// OnPaint covers the whole client area with the buffer.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = Color.White;
		}

		/// <summary>
		/// Colour of the plotting area.
		/// </summary>
		public Color DataBackgroundColor
		{
			get { return dataBackgroundColor; }
			set { dataBackgroundColor = value; }
		}

		/// <summary>
		/// Empties the graph's list and each axis' list; the data sets keep their own xAxis and
		/// yAxis references.
		/// </summary>
		public void detachDataSets()
		{
			dataSetList.Clear();
			foreach(Axis axis in axisList)
				axis.dataSetList.Clear();
		}

		public void detachAxes()
		{
			axisList.Clear();
		}

		public void setMarkers(Markers markers)
		{
			this.markers = markers;
		}

		public Axis createAxis(int position)
		{
			Axis axis = new Axis(position);
			axisList.Add(axis);
			return axis;
		}

		/// <summary>
		/// Takes n (x, y) pairs from an interleaved array and copies them.
		/// </summary>
		public DataSet loadDataSet(double[] data, int n)
		{
			DataSet dataSet = new DataSet(data, n);
			dataSetList.Add(dataSet);
			return dataSet;
		}

		public ArrayList getAxisList()
		{
			return axisList;
		}

		/// <summary>
		/// Returns the first axis at that position; a second axis at the same position still gets
		/// pixels and is drawn, but it adds no margin.
		/// </summary>
		private Axis findAxis(int position)
		{
			foreach(Axis axis in axisList)
				if(axis.getAxisPos() == position) return axis;
			return null;
		}

		/// <summary>
		/// Lays out the axes for the control's present size and draws the chart into a new
		/// buffer, which the next paint shows.
		/// </summary>
		public void PrepareGraphicBuffer()
		{
			// OnPaint redraws by itself only after a resize, so new data or settings reach the
			// screen only through this call.
			drawBuffer();
			Invalidate();
		}

		private void drawBuffer()
		{
			// Bitmap refuses a zero width or height, which a minimised control would give.
			int width = Math.Max(ClientSize.Width, 1), height = Math.Max(ClientSize.Height, 1);
			Bitmap bitmap = new Bitmap(width, height);
			using(Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(BackColor);
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				// The ranges come first because getMargin measures the tick labels that the range
				// produces.
				foreach(Axis axis in axisList)
					axis.makeRange();
				Axis bottom = findAxis(Axis.BOTTOM), left = findAxis(Axis.LEFT), right = findAxis(Axis.RIGHT);
				float leftMargin = (left != null) ? left.getMargin(g) : 15;
				float rightMargin = (right != null) ? right.getMargin(g) : 15;
				float bottomMargin = (bottom != null) ? bottom.getMargin(g) : 15;
				// The area starts 12 pixels from the top, and its size never falls below 1.
				// Example: width 400, left margin 50, no right axis (15): x runs from 50, width
				// 335.
				RectangleF area = new RectangleF(leftMargin, 12, Math.Max(width - leftMargin - rightMargin, 1),
					Math.Max(height - 12 - bottomMargin, 1));
				foreach(Axis axis in axisList)
				{
					// Vertical axes get the bottom pixel as their start, so larger values lie
					// higher up. Example: a range of 0 to 10 over pixels 300 (bottom) to 12 (top)
					// puts 5 at 156.
					if(axis.getAxisPos() == Axis.BOTTOM)
						axis.setPixels(area.Left, area.Right);
					else
						axis.setPixels(area.Bottom, area.Top);
				}

				using(Brush brush = new SolidBrush(dataBackgroundColor))
					g.FillRectangle(brush, area);
				foreach(Axis axis in axisList)
					axis.drawGrid(g, area);
				// The clip keeps fills, lines and markers inside the area; grids come before it,
				// and the frame and labels are drawn after it is reset.
				g.SetClip(area);
				foreach(DataSet dataSet in dataSetList)
					drawDataSet(g, dataSet);
				g.ResetClip();
				g.DrawRectangle(Pens.Black, area.X, area.Y, area.Width, area.Height);
				foreach(Axis axis in axisList)
					axis.draw(g, area);
			}
			buffer = bitmap;
		}

		private void drawDataSet(Graphics g, DataSet dataSet)
		{
			// A data set that lacks either axis, or has no points, is skipped.
			if(dataSet.xAxis == null || dataSet.yAxis == null || dataSet.n <= 0) return;
			PointF[] points = new PointF[dataSet.n];
			for(int i = 0; i < dataSet.n; i++)
				points[i] = new PointF(dataSet.xAxis.getPixel(dataSet.data[2 * i]), dataSet.yAxis.getPixel(dataSet.data[2 * i + 1]));

			if(dataSet.fillBrush != null && dataSet.n > 1)
			{
				Axis y = dataSet.yAxis;
				// The base is zero clamped into the y range. Example: 10..50 gives 10, at the
				// bottom; -20..40 gives 0.
				float basePixel = y.getPixel(Math.Min(Math.Max(0, y.minVal), y.maxVal));
				// The polygon drops from the first point to the base, follows the curve, and
				// returns to the base at the last x.
				PointF[] polygon = new PointF[dataSet.n + 2];
				polygon[0] = new PointF(points[0].X, basePixel);
				Array.Copy(points, 0, polygon, 1, dataSet.n);
				polygon[dataSet.n + 1] = new PointF(points[dataSet.n - 1].X, basePixel);
				g.FillPolygon(dataSet.fillBrush, polygon);
			}
			// DrawLines needs at least two points.
			if(dataSet.lineStyle == DataSet.LINE && dataSet.n > 1)
				g.DrawLines(dataSet.linePen, points);
			if(dataSet.marker != 0)
				foreach(PointF p in points)
					markers.draw(g, dataSet.marker, p.X, p.Y, dataSet.markerScale, dataSet.markerPen);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A resize leaves a buffer of the old size, which is rebuilt here with the same axes
			// and data.
			if(buffer == null || buffer.Size != ClientSize)
				drawBuffer();
			e.Graphics.DrawImage(buffer, 0, 0);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Forces the paint that finds the size mismatch and rebuilds the buffer.
			Invalidate();
		}
	}
}

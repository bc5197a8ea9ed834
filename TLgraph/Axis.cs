using System;
using System.Collections;
using System.Drawing;

namespace TLgraph
{
	/// <summary>
	/// An axis of a Graph2D: it ranges over the data sets attached to it (x values for BOTTOM,
	/// y values for LEFT and RIGHT), draws its ticks, labels, title and grid, and maps pixels of
	/// the last drawn chart back to values.
	/// </summary>
	public class Axis
	{
		public const int LEFT = 2;
		public const int RIGHT = 3;
		public const int BOTTOM = 5;

		public bool isDrawMinorGrid = false;
		public Pen majorGridPen = null;
		public Pen minorGridPen = null;

		private int position;
		private string titleText = "";
		private Font titleFont = new Font("TimesRoman", 11, FontStyle.Bold);
		private Font labelFont = new Font("Helvetica", 9, FontStyle.Regular);
		private Color labelColor = Color.Black;
		internal ArrayList dataSetList = new ArrayList();

		// range and pixels of the last drawn chart
		internal double minVal = 0, maxVal = 1, step = 0.2;
		private float startPixel = 0, endPixel = 1;

		internal Axis(int position)
		{
			this.position = position;
		}

		public int getAxisPos()
		{
			return position;
		}

		public void setTitleText(string text)
		{
			titleText = text;
		}

		public void setTitleFont(Font font)
		{
			titleFont = font;
		}

		public void setLabelFont(Font font)
		{
			labelFont = font;
		}

		public void setLabelColor(Color color)
		{
			labelColor = color;
		}

		public void attachDataSet(DataSet dataSet)
		{
			dataSetList.Add(dataSet);
			if(position == BOTTOM)
				dataSet.xAxis = this;
			else
				dataSet.yAxis = this;
		}

		/// <summary>
		/// The value at a pixel of the last drawn chart: an x pixel for BOTTOM, a y pixel for LEFT
		/// and RIGHT. It is the exact inverse of getPixel.
		/// </summary>
		public double getDouble(int pixel)
		{
			return minVal + (pixel - startPixel) / (endPixel - startPixel) * (maxVal - minVal);
		}

		internal float getPixel(double val)
		{
			return (float)(startPixel + (val - minVal) / (maxVal - minVal) * (endPixel - startPixel));
		}

		/// <summary>
		/// Rounds the data range out to whole steps of 1, 2 or 5 times a power of ten, about five
		/// steps in all.
		/// </summary>
		internal void makeRange()
		{
			double min = double.MaxValue, max = double.MinValue;
			int offset = (position == BOTTOM) ? 0 : 1;
			foreach(DataSet dataSet in dataSetList)
				for(int i = 0; i < dataSet.n; i++)
				{
					double v = dataSet.data[2 * i + offset];
					if(double.IsNaN(v) || double.IsInfinity(v)) continue;
					min = Math.Min(min, v);
					max = Math.Max(max, v);
				}
			if(min > max)
			{
				min = 0;
				max = 1;
			}
			if(max - min < 1e-12 * Math.Max(1, Math.Abs(max)))
			{
				double d = (max == 0) ? 1 : Math.Abs(max) * 0.1;
				min -= d;
				max += d;
			}
			double raw = (max - min) / 5;
			double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
			double f = raw / mag;
			step = ((f <= 1) ? 1 : (f <= 2) ? 2 : (f <= 5) ? 5 : 10) * mag;
			minVal = Math.Floor(min / step) * step;
			maxVal = Math.Ceiling(max / step) * step;
		}

		internal void setPixels(float startPixel, float endPixel)
		{
			this.startPixel = startPixel;
			this.endPixel = endPixel;
		}

		private string label(int i)
		{
			double v = minVal + i * step;
			if(Math.Abs(v) < step * 1e-6) v = 0;
			return v.ToString("G4");
		}

		private int numSteps()
		{
			return (int)Math.Round((maxVal - minVal) / step);
		}

		/// <summary>
		/// The width (LEFT, RIGHT) or height (BOTTOM) that the labels and title take beside the
		/// plotting area.
		/// </summary>
		internal float getMargin(Graphics g)
		{
			float labelSize = 0;
			for(int i = 0; i <= numSteps(); i++)
			{
				SizeF size = g.MeasureString(label(i), labelFont);
				labelSize = Math.Max(labelSize, (position == BOTTOM) ? size.Height : size.Width);
			}
			return labelSize + g.MeasureString("Ag", titleFont).Height + 10;
		}

		internal void drawGrid(Graphics g, RectangleF area)
		{
			int num = numSteps();
			for(int i = 0; i <= num; i++)
			{
				float p = getPixel(minVal + i * step);
				if(isDrawMinorGrid && minorGridPen != null && i < num)
					drawLine(g, minorGridPen, area, getPixel(minVal + (i + 0.5) * step));
				if(majorGridPen != null && i > 0 && i < num)
					drawLine(g, majorGridPen, area, p);
			}
		}

		private void drawLine(Graphics g, Pen pen, RectangleF area, float p)
		{
			if(position == BOTTOM)
				g.DrawLine(pen, p, area.Top, p, area.Bottom);
			else
				g.DrawLine(pen, area.Left, p, area.Right, p);
		}

		internal void draw(Graphics g, RectangleF area)
		{
			Brush labelBrush = new SolidBrush(labelColor);
			float titleHeight = g.MeasureString("Ag", titleFont).Height;
			for(int i = 0; i <= numSteps(); i++)
			{
				float p = getPixel(minVal + i * step);
				string text = label(i);
				SizeF size = g.MeasureString(text, labelFont);
				if(position == BOTTOM)
				{
					g.DrawLine(Pens.Black, p, area.Bottom, p, area.Bottom + 4);
					g.DrawString(text, labelFont, labelBrush, p - size.Width / 2, area.Bottom + 5);
				}
				else if(position == LEFT)
				{
					g.DrawLine(Pens.Black, area.Left - 4, p, area.Left, p);
					g.DrawString(text, labelFont, labelBrush, area.Left - 5 - size.Width, p - size.Height / 2);
				}
				else
				{
					g.DrawLine(Pens.Black, area.Right, p, area.Right + 4, p);
					g.DrawString(text, labelFont, labelBrush, area.Right + 5, p - size.Height / 2);
				}
			}
			labelBrush.Dispose();

			SizeF titleSize = g.MeasureString(titleText, titleFont);
			float margin = getMargin(g);
			if(position == BOTTOM)
			{
				g.DrawString(titleText, titleFont, Brushes.Black,
					(area.Left + area.Right - titleSize.Width) / 2, area.Bottom + margin - titleHeight - 2);
				return;
			}
			// vertical title, read from the bottom up on the left and from the top down on the right
			float x = (position == LEFT) ? area.Left - margin + 2 : area.Right + margin - 2;
			System.Drawing.Drawing2D.GraphicsState state = g.Save();
			g.TranslateTransform(x, (area.Top + area.Bottom) / 2);
			g.RotateTransform((position == LEFT) ? -90 : 90);
			g.DrawString(titleText, titleFont, Brushes.Black, -titleSize.Width / 2, 0);
			g.Restore(state);
		}
	}
}

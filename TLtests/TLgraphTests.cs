/*
 * Draws a Graph2D off screen and checks that Axis.getDouble maps the pixel where a point was drawn
 * back to its data value, on the bottom axis and on both vertical axes.
 */
using System;
using System.Drawing;
using TLgraph;
using Xunit;

namespace TLtests
{
	public class TLgraphTests
	{
		[Fact]
		public void GetDoubleGivesBackTheValueWhereTheChartDrewIt()
		{
			Graph2D graph = new Graph2D();
			graph.Size = new Size(400, 300);
			Axis x = graph.createAxis(Axis.BOTTOM), left = graph.createAxis(Axis.LEFT), right = graph.createAxis(Axis.RIGHT);
			// The two data sets with no line only set the axis extents: x runs 0 to 10, the left
			// axis 0 to 100 and the right axis 300 to 600.
			DataSet range = graph.loadDataSet(new double[] { 0, 0, 10, 100 }, 2);
			range.lineStyle = DataSet.NOLINE;
			DataSet temperature = graph.loadDataSet(new double[] { 0, 300, 10, 600 }, 2);
			temperature.lineStyle = DataSet.NOLINE;
			DataSet point = graph.loadDataSet(new double[] { 3, 40 }, 1);
			// The red marker is the only thing drawn in strong red, so the red pixels mark the
			// point.
			point.marker = 9;
			point.markerPen = new Pen(Color.Red);
			foreach(DataSet dataSet in new DataSet[] { range, point })
			{
				x.attachDataSet(dataSet);
				left.attachDataSet(dataSet);
			}
			x.attachDataSet(temperature);
			right.attachDataSet(temperature);
			graph.PrepareGraphicBuffer();

			Bitmap buffer = Helpers.Field<Bitmap>(graph, "buffer");
			double sx = 0, sy = 0, n = 0;
			for(int i = 0; i < buffer.Width; i++)
				for(int j = 0; j < buffer.Height; j++)
				{
					Color c = buffer.GetPixel(i, j);
					// Averages the positions of the strong red pixels to find the marker's centre.
					if(c.R > 200 && c.G < 60 && c.B < 60) { sx += i; sy += j; n++; }
				}
			Assert.True(n > 0);
			Assert.Equal(3, x.getDouble((int)Math.Round(sx / n)), 1);
			Assert.Equal(40, left.getDouble((int)Math.Round(sy / n)), 0);
			// the same pixel row on the right axis reads 300 + 3 * 40
			Assert.InRange(right.getDouble((int)Math.Round(sy / n)), 418, 422);
		}
	}
}

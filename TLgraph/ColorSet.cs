using System.Drawing;

namespace TLgraph
{
	/// <summary>
	/// Twelve distinct colours: 0 for the fitted sum, 1 to 11 for the traps, index % 12 for
	/// measured data sets.
	/// </summary>
	public class ColorSet
	{
		public static Color[] color = new Color[] {
			Color.Black, Color.Blue, Color.Green, Color.DarkOrange, Color.Magenta, Color.Teal,
			Color.Brown, Color.Purple, Color.OliveDrab, Color.DeepPink, Color.SteelBlue, Color.Goldenrod
		};
	}
}

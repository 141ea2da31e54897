/*
 * Holds four edge insets, top, bottom, left and right, as plain doubles.
 */
namespace CydeBex
{
	public class SafeArea
	{
		public double Top { get; set; }
		public double Bottom { get; set; }
		public double Left { get; set; }
		public double Right { get; set; }
	}
}

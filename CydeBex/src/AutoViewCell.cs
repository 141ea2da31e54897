/*
 * Defines a ViewCell subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace CydeBex
{
	public class AutoViewCell : ViewCell
	{
		public AutoViewCell ()
		{
		}
	}
}

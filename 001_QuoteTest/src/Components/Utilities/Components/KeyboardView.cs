/*
 * An empty Grid subclass that adds no behavior of its own.
 */
namespace QuoteTest.Components.Utilities.Components
{
	using Xamarin.Forms;

	public class KeyboardView : Grid
	{
		public KeyboardView()
		{
		}
	}
}

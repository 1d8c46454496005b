/*
 * Declares platform lookups for a view's screen coordinates and frame, and for the status bar
 * height.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
	public interface IViewUtility
	{
        Coordinates GetScreenCoordinates(VisualElement view);
        
        Rectangle GetScreenFrame(VisualElement view);

        double GetStatusBarHeight();
	}
}

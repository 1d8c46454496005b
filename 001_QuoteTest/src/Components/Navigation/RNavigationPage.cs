/*
 * Declares callbacks an implementer receives when selected and when double tapped.
 */
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Packages.ReSharperXFGenerator;

namespace QuoteTest.Components.Navigation
{
    [DependencyAccessible]
    public interface RNavigationPage
    {
        void OnSelected();
        void OnDoubleTap();
    }
}

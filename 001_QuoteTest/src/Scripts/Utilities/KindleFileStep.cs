/*
 * Enumerates two file steps: Title is 0 and Highlight is 1.
 */
using AiForms.Layouts;
using Plugin.Media;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Packages.ReSharperXFGenerator;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public enum KindleFileStep
    {
        Title,
        Highlight,
    }
}

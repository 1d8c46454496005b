/*
 * Extension helpers on the Xamarin.Forms Application that reach the app's own App and MainPage
 * types, to log in again or switch the main page to a fixed tab index.
 */
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Ignores the receiver and uses Application.Current; if that is not an App, GetApp returns
        /// null and this call throws.
        /// </summary>
        public static void Relogin(this Application application)
        {
            GetApp().Login();
        }

        public static App GetApp()
        {
            return Application.Current as App;
        }

        /// <summary>
        /// Does nothing when MainPage is not a MainPage.
        /// </summary>
        public static void NavigateToLifePrinciples(this Application application)
        {
            (application.MainPage as MainPage)?.NavigateTo(1);
        }

        public static void NavigateToFeed(this Application application)
        {
            (application.MainPage as MainPage)?.NavigateTo(3);
        }
    }
}

using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models
{
    /// <summary>
    /// The first navigation after App.Login: the login page when the login answer asks for it.
    /// </summary>
    public class SigninModel
    {
        public static SigninModel Instance = new SigninModel();

        private SigninModel() { }

        public void HandleSignIn(bool shouldLogin, List<string> pages)
        {
            if (shouldLogin)
            {
                ApplicationExtensions.GetApp().StartApp();
            }
        }
    }
}

/*
 * Declares lifecycle hooks for a popup: sleep and resume, closing, and whether it closes on a
 * navigation click, on relogin or on the back button.
 */
namespace QuoteTest.Components.Utilities
{
    public interface IRPopup
    {
        void OnSleep();
        
        void OnResume();
        
        bool CloseOnNavigationClick();

        bool CloseOnRelogin();
        
        void OnCloseOnRelogin();

        void OnClose();

        bool CloseOnBackButtonPressed();
    }
}

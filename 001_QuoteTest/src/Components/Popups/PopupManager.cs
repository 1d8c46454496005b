/*
 * Wraps the Rg.Plugins.Popup navigation stack with helpers that push, find and remove popups,
 * report opens, removals and errors to analytics, and notify popups that implement IRPopup. Single
 * pushes and removals go through PushModalAsync and RemovePageAsync, which add the analytics
 * calls. The bulk methods walk the shared PopupStack, whose last index is treated as the top, and
 * let each IRPopup decide whether it closes on navigation or relogin. Failures are caught and
 * tracked rather than thrown.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace QuoteTest.Components.Popups
{
	public static class PopupManager
	{
        public static float TabHeight { get; set; }

        public static async Task PushModalAsync(PopupPage popup, bool animate = true)
        {
            UserInteractionAnalyticTracking.PopupOpened(popup);
            await PopupNavigation.Instance.PushAsync(popup, animate);
        }

        /// <summary>
        /// Searches from the top down, so when several popups of type T are open the most recently
        /// pushed one is returned, or null if none match.
        /// </summary>
        public static T FindOpenedPopup<T>() where T : PopupPage
        {
            for (int i = PopupNavigation.Instance.PopupStack.Count - 1; i >= 0; i--)
            {
                var page = PopupNavigation.Instance.PopupStack[i];
                if (page is T)
                {
                    return page as T;
                }
            }
            return null;
        }

        public static async Task PopModalAsync(bool animate = true)
        {
            try
            {
                // Null when the stack is empty, in which case nothing is removed.
                PopupPage pop = TopPopup;
                if (pop != null)
                    await RemovePageAsync(pop, animate);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to remove popup!");
            }
        }

        public static async Task RemovePageAsync(PopupPage popup, bool removeWithAnimation = true)
		{
			try
			{
				// If the removal throws, the analytics call and OnClose below are skipped and the
				// error is tracked instead.
				await PopupNavigation.Instance.RemovePageAsync(popup, removeWithAnimation);
                UserInteractionAnalyticTracking.RemovePopup(popup);

				if (popup is IRPopup popup2)
                {
                    popup2.OnClose();
                }
			}
			catch (Exception e)
			{
                AnalyticsTracker.TrackError(e, "Failed to remove popup!");
			}

        }

		public static bool HasOpenedPopups
		{
			get
			{
				return NumberOfOpenedPopup > 0;
			}
		}

		public static int NumberOfOpenedPopup
		{
			get
			{
				return PopupNavigation.Instance.PopupStack.Count;
			}
		}

		public static void OnResume()
		{
			try
			{
				if (!HasOpenedPopups)
					return;
				
				// Notifies every open IRPopup from bottom to top and leaves other pages alone.
				for (int i = 0; i < PopupNavigation.Instance.PopupStack.Count; i++)
				{
					if (PopupNavigation.Instance.PopupStack[i] is IRPopup popup)
					{
                        popup.OnResume();
					}
				}
			}
			catch (Exception e)
			{
                AnalyticsTracker.TrackError(e);
			}
        }
        

        public static PopupPage TopPopup
        {
            get
            {
                if (!HasOpenedPopups)
                    return null;

                return PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1];
            }
        }

        public static void OnNavigationClicked()
        {
            try
            {
                if (!HasOpenedPopups)
                    return;

                for (int i = PopupNavigation.Instance.PopupStack.Count - 1; i >= 0; i--)
                {
                    // Only IRPopup pages that opt in are removed, while plain popups stay open.
                    if (PopupNavigation.Instance.PopupStack[i] is IRPopup popup && popup.CloseOnNavigationClick())
                    {
                        PopupNavigation.Instance.RemovePageAsync(PopupNavigation.Instance.PopupStack[i]);
                        popup.OnClose();
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        public static void CloseOnRelogin(bool animate = false)
        {
            try
            {
                if (!HasOpenedPopups)
                    return;
                
                for (int i = PopupNavigation.Instance.PopupStack.Count - 1; i >= 0; i--)
                {
                    var popup = PopupNavigation.Instance.PopupStack[i];
                    // An IRPopup closes only if it opts in, getting OnCloseOnRelogin before
                    // removal and OnClose after it, while any other popup page is always removed.
                    if (popup is IRPopup popup2)
                    {
                        if (popup2.CloseOnRelogin())
                        {
                            popup2.OnCloseOnRelogin();
                            PopupNavigation.Instance.RemovePageAsync(popup, animate);
                            popup2.OnClose();
                        }
                    }
                    else
                    {
                        PopupNavigation.Instance.RemovePageAsync(popup, animate);
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

    }
}

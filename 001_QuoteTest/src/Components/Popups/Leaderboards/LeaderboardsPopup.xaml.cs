/*
 * Leaderboards popup whose tab host drives a view switcher: both start on the first entry, and
 * each tab change copies its index to the switcher; Show returns the task from pushing a new
 * instance modally.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Leaderboards {
	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LeaderboardsPopup : Utilities.RPopup {
		public LeaderboardsPopup () {
			InitializeComponent ();
			// Set together so the switcher and tab host open on the same page.
			Switcher.SelectedIndex = 0;
			TabHost.SelectedIndex = 0;
		}

		public static Task Show () {
			return PopupManager.PushModalAsync (new LeaderboardsPopup ());
		}

		private void TabHost_PropertyChanged (object sender, PropertyChangedEventArgs e) {
			// Filters to selected-index changes only; other property notifications are ignored.
			if (TabHostView.SelectedIndexProperty.PropertyName.Equals (e.PropertyName)) {
				Switcher.SelectedIndex = TabHost.SelectedIndex;
			}
		}
	}
}

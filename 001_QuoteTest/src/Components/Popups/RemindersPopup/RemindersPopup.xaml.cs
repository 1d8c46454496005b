/*
 * Shows a modal popup listing the library's subscribed playlists, a warning when notifications are
 * disabled, and an evening habit-progress reminder with a switch and a time picker. UpdateView
 * rebuilds all of this from the LibraryModel and RemindersModel singletons. It runs on
 * construction, on each ModelUpdated event while the popup is visible, and after the add-playlist
 * menu calls back. Switch and picker changes are written to RemindersModel first and then read
 * back to refresh the controls. Resuming the app rechecks the notification warning, since
 * permissions may have changed in system settings meanwhile.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Popups.Settings.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace QuoteTest.Components.Popups.RemindersPopup
{
    public partial class RemindersPopup : RPopup
    {
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        public RemindersPopup()
        {
            InitializeComponent();
            UpdateView();
        }

        public static Task Show()
        {
            return PopupManager.PushModalAsync(new RemindersPopup(), true);
        }

        private void UpdateView()
        {
            // A new collection is built from the subscribed playlists on every call, so the list
            // always mirrors the library's current contents. The placeholder is visible only when
            // that collection is empty.
            ObservableCollection<PlaylistWrapper> playlists = new ObservableCollection<PlaylistWrapper>(LibraryModel.Instance.Library.SubscribedPlaylists);
            activePlaylistList.ItemsSource = playlists;
            EmptyListPlaceholder.IsVisible = playlists.Count == 0;

            UpdateNotificationsWarning();
            UpdateProgressView();
        }

        private void UpdateProgressView()
        {
            HabitProgressSwitch.IsToggled = RemindersModel.Instance.EnabledHabitProgressEvening;
            // The example text is fixed and does not depend on any stored habit counts.
            HabitProgressExample.Text = "\"3 habits completed, 2 habits left.\"";
            HabitProgressTimePicker.Time = RemindersModel.Instance.HabitProgressTimeSpan;
            HabitProgressPickerHolder.IsVisible = RemindersModel.Instance.EnabledHabitProgressEvening;
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is added here and removed in OnDisappearing, so the singleton model
            // stops calling UpdateView once the popup is off screen.
            LibraryModel.Instance.ModelUpdated += UpdateView;
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            LibraryModel.Instance.ModelUpdated -= UpdateView;
        }

        private async void OnAddActivePlaylistClicked(object obj, EventArgs args)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.AddToActiveFromLibrary);
            AnimationUtils.ButtonClickAnimation(obj as View);
            // OnUsePlaylist is handed to the menu as its callback, so the list is rebuilt whenever
            // the menu reports a chosen playlist.
            await PopupManager.PushModalAsync(new AddToActivePlaylistsMenu(OnUsePlaylist), true);
        }

        private void OnUsePlaylist(PlaylistWrapper wrapper)
        {
            UpdateView();
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scaleFactor = ViewUtility.CalculateScaleForWidth(width);
            // On iOS the content keeps the fixed design width and is centred. If the page is 40
            // wider than MadeForWidth, x moves right by 20. The top safe-area inset pushes the
            // content down, and both insets are taken off the height.
            if (Device.RuntimePlatform == "iOS")
            {
                Thickness safeAreaInsets = this.On<iOS>().SafeAreaInsets();
                double excessiveWidth = width - ViewUtility.MadeForWidth;
                x += excessiveWidth * 0.5;
                y += safeAreaInsets.Top;
                height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
            }
            
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            
            // Children are laid out at MadeForWidth, then scaled by the factor computed from the
            // real width. MainHolder is scaled horizontally and TopHolder vertically.
            MainHolder.ScaleX = scaleFactor;
            TopHolder.ScaleY = scaleFactor;
        }
        
        public override void OnResume()
        {
            base.OnResume();
            ReminderSettings.Refresh();
            UpdateNotificationsWarning();
        }
        
        private void UpdateNotificationsWarning()
        {
            EnableNotificationsWarning.IsVisible = !NotificationManager.HasEnabledNotifications();
            // Absolute with 0 collapses the warning row when it is hidden. Auto ignores the 0 and
            // sizes the row to the warning.
            NotificationWarrningHeight.Height = new GridLength(0, EnableNotificationsWarning.IsVisible ? GridUnitType.Auto : GridUnitType.Absolute);
        }
        
        /// <summary>
        /// Opens the system settings. The warning is updated in OnResume when the user comes back.
        /// </summary>
        private void OnEnableNotificationsAsync(object sender, EventArgs eventArgs) => NotificationManager.OpenSettings();

        private void HabitProgressSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            // The value is stored first, so UpdateProgressView shows or hides the time picker from
            // the saved setting.
            RemindersModel.Instance.SetEnabledHabitProgressEvent(HabitProgressSwitch.IsToggled);
            UpdateProgressView();
        }

        private void HabitProgressTimePicker_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every picker property, so only changes to Time are saved.
            if (Xamarin.Forms.TimePicker.TimeProperty.PropertyName.Equals(e.PropertyName))
            {
                RemindersModel.Instance.SetHabitProgressEveningTime(HabitProgressTimePicker.Time);
                UpdateProgressView();
            }
        }

        private void IconFontImage_OnOnTapped(object sender, EventArgs e)
        {
            // Focusing the picker lets a tap on the icon bring up the same time selection as the
            // picker itself.
            HabitProgressTimePicker.Focus();
        }
    }
}

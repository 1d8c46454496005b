/*
 * Shows a modal preview of one habit across three lazily loaded tab views and keeps those views
 * current. The constructor sets the binding context, picks the starting tab from the note status,
 * and subscribes to habit-update and feature-stats events on two singletons. Both handlers pass
 * the change to whichever tab views have already loaded. Show builds the popup on the caller's
 * synchronization context and then pushes it modally. OnClose or OnCloseOnRelogin removes the
 * subscriptions, so the singletons keep referencing the popup until one of them runs.
 */
using QuoteTest.Components.ReflectPrinciplesApp.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups.Habits.Preview;
using QuoteTest.Components.Popups.Habits.Preview.Tabs;
using QuoteTest.Components.Popups.Principles.PreviewPopup;

namespace QuoteTest.Components.Popups.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitPreviewPopup : RPopup
    {
        /// <summary>
        /// Kept so the more-options popup can be opened for the same habit.
        /// </summary>
        private HabitWrapper habit;
        public HabitPreviewPopup(HabitWrapper habitWrapper, NoteStatus noteStatus = NoteStatus.Default, HabitNoteWrapper habitNoteWrapper = null)
        {
            InitializeComponent();
            habit = habitWrapper;
            BindingContext = new HabitPreviewBindingContext { HabitWrapper = habitWrapper, NoteStatus = noteStatus, CurrentNote = habitNoteWrapper };

            // Both note-related statuses open on the second tab. Switcher is set to the same index
            // so it matches TabHost from the start.
            if (noteStatus == NoteStatus.ForceAddNote || noteStatus == NoteStatus.Highlight)
            {
                TabHost.SelectedIndex = 1;
                Switcher.SelectedIndex = 1;
            }
            else
            {
                TabHost.SelectedIndex = 0;
                Switcher.SelectedIndex = 0;
            }

            // These handlers stay attached to the singletons until one of the two close overrides
            // detaches them.
            HabitModel.Instance.OnHabitUpdated += OnHabitUpdated;
            UserModel.Instance.FeatureStatsUpdated += FeatureStatsUpdated;
        }

        private void FeatureStatsUpdated()
        {
            // A tab view that has not loaded is skipped. The pattern match also skips content that
            // does not implement IHabitPopupTab.
            if (HabitOverviewTab.IsLoaded)
            {
                if (HabitOverviewTab.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }

            if (NoteTabLazyView.IsLoaded)
            {
                if (NoteTabLazyView.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }

            if (HistoryLazyView.IsLoaded)
            {
                if (HistoryLazyView.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }
        }

        public override void OnClose()
        {
            base.OnClose();
            HabitModel.Instance.OnHabitUpdated -= OnHabitUpdated;
            UserModel.Instance.FeatureStatsUpdated -= FeatureStatsUpdated;
        }

        public override void OnCloseOnRelogin()
        {
            base.OnCloseOnRelogin();
            HabitModel.Instance.OnHabitUpdated -= OnHabitUpdated;
            UserModel.Instance.FeatureStatsUpdated -= FeatureStatsUpdated;

            // On relogin, the notes tab's add form is also removed, but only if that tab's content
            // exists.
            if (NoteTabLazyView.Content is HabitNotesTab tab)
            {
                tab.RemoveAddForm();
            }
        }

        /// <summary>
        /// The habitWrapper argument is not used. Every loaded tab refreshes, whichever habit
        /// changed.
        /// </summary>
        private void OnHabitUpdated(HabitWrapper habitWrapper)
        {
            if (HabitOverviewTab.IsLoaded)
            {
                if (HabitOverviewTab.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }

            if (NoteTabLazyView.IsLoaded)
            {
                if (NoteTabLazyView.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }

            if (HistoryLazyView.IsLoaded)
            {
                if (HistoryLazyView.Content is IHabitPopupTab tab)
                {
                    tab.OnHabitUpdated();
                }
            }
        }

        public static Task Show(HabitWrapper habitWrapper, NoteStatus noteStatus = NoteStatus.Default, HabitNoteWrapper note = null)
        {
            // FromCurrentSynchronizationContext throws if the caller has no synchronization
            // context, so Show must be called from a thread that has one, such as the UI thread.
            // The constructor then runs on that context.
            return Task.Factory.StartNew(() =>
                {
                    return new HabitPreviewPopup(habitWrapper, noteStatus, note);
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext())
                .ContinueWith(task =>
                {
                    // The returned task finishes once PushModalAsync has been called. The push's
                    // own task is nested inside it and is not awaited.
                    return PopupManager.PushModalAsync(task.Result, true);
                });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Content is laid out at the fixed design width and scaled to fit. For example, at a
            // scale of 1.25 a height of 800 is laid out as 640 units, and MainHolder then scales
            // it back up to 800.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, the layout starts below the top inset and loses both the top and bottom
                // insets from its height.
                var safeInsets = On<iOS>().SafeAreaInsets();
                y = y + safeInsets.Top;
                height -= safeInsets.Bottom + safeInsets.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private async void IconFontImage_OnOnTapped(object sender, EventArgs e)
        {
            await HabitMoreOptionsPopup.Show(habit);
        }

        private void TabHost_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This handler runs for every TabHost property change, not only SelectedIndex, so the
            // sync and the analytics event happen each time.
            Switcher.SelectedIndex = TabHost.SelectedIndex;
            AnalyticsTracker.SendEvent("ChangedHabitPreviewTab", "selectedIndex", TabHost.SelectedIndex.ToString());
        }

        private void OnLazyViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when a lazy view's Content is set. Once the notes tab exists, it receives
            // the popup's shared AddNoteForm.
            if (ContentProperty.PropertyName.Equals(e.PropertyName))
            {
                if (NoteTabLazyView.Content is HabitNotesTab tab)
                {
                    tab.SetupAddNoteForm(AddNoteForm);
                }
            }
        }
    }
}

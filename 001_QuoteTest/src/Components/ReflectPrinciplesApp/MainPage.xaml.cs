/*
 * Hosts the app's main tabbed screen: a tab bar (TabHost) kept in step with a view switcher
 * (Switcher), an add button that can be hidden, shown or pulsed, and a queue that shows milestone
 * popups one after another. The constructor hides the navigation bar, starts the tutorial steps
 * and subscribes to JourneyModel milestone events. Each milestone event goes through
 * ScheduleUpdate, which draws a ticket and waits until that ticket is current and no blocking
 * popup or keyboard is open. It then runs the popup, holds the queue for three seconds and passes
 * the turn on.
 */
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.TutorialStep;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AndroidCrashes = Microsoft.AppCenter.Crashes.Crashes;
using QuoteTest.Components.Popups.UserInterest;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Navigation;
using Plugin.StoreReview;
using QuoteTest.Scripts.Utilities.Keyboard;
using QuoteTest.Components.Popups.ReflectPopup;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Habits.LevelUp;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Components.Popups.Journey;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Utilities.NotificationBadges;
using QuoteTest.Components.Utilities.Components;
using Device = Xamarin.Forms.Device;

namespace QuoteTest.Components.ReflectPrinciplesApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage
    {
        /// <summary>
        /// Tutorial steps owned by this page; InitTutorials fills and starts them, and
        /// DisposeTutorials disposes them and empties the list.
        /// </summary>
        private List<BaseTutorialStep> tutorialSteps = new List<BaseTutorialStep>();

        public MainPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            SetValue(NavigationPage.HasNavigationBarProperty, false);
            
            InitializeComponent();
            // Ticket counters for ScheduleUpdate belong to this page, so each MainPage starts its
            // own queue at the first ticket.
            currentKey = 1;
            myKey = 0;
            
            // Moves TabHost to the top of GridContainer's z-order so the tab bar draws over the
            // switched pages.
            GridContainer.RaiseChild(TabHost);
            ShowLocalNotificationsPopups();
            JourneyModel.Instance.OnMilestoneCompleted += OnMilestoneCompleted;
            InitTutorials();
            RequestNotificationPermissions();
        }

        /// <summary>
        /// The milestone handler is removed when the page is taken off the app (OnParentSet);
        /// while it is attached, the static JourneyModel event keeps this page reachable.
        /// </summary>
        ~MainPage()
        {
            JourneyModel.Instance.OnMilestoneCompleted -= OnMilestoneCompleted;
            // The finalizer also disposes the tutorial steps.
            DisposeTutorials();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A MainPage taken off the app is never shown again (each login builds a new one), so
            // its views let go of the models here.
            if (Parent == null)
            {
                JourneyModel.Instance.OnMilestoneCompleted -= OnMilestoneCompleted;
                HomeView.UnsubscribeFromModels();
                (LifePrinciples.Content as NavigationPages.LifePrinciplesView)?.Unsubscribe();
                (Stats.Content as NavigationPages.StatsView)?.Unsubscribe();
            }
        }

        private void InitTutorials()
        {
            // Steps are added, and therefore started, in this order: the habit-completion step
            // first, then the journey step.
            tutorialSteps.Add(new CompleteHabitTutorialStep());
            tutorialSteps.Add(new ShowJourneyStep());

            foreach (BaseTutorialStep tutorialStep in tutorialSteps)
            {
                tutorialStep?.Start();
            }
        }

        private void DisposeTutorials()
        {
            foreach (BaseTutorialStep tutorialStep in tutorialSteps)
            {
                tutorialStep?.Dispose();
            }
            
            tutorialSteps.Clear();
        }

        /// <summary>
        /// While IgnoreMilestoneEvents is true, events are dropped rather than queued. The popup is
        /// wrapped in an unstarted Task so ScheduleUpdate decides when it runs.
        /// </summary>
        private async void OnMilestoneCompleted(JourneyMilestoneWrapper milestoneWrapper)
        {
            if (IgnoreMilestoneEvents)
                return;
            
            await Task.Delay(400);
            
            ScheduleUpdate(new Task(() =>
            {
                MilestoneCompletedPopup.Show(milestoneWrapper);
                }));
        }

        /// <summary>
        /// Fire-and-forget: callers don't wait. Tickets come from myKey and turns from currentKey.
        /// With myKey 0 and currentKey 1, the first call draws ticket 1 and runs at once. A second
        /// call draws ticket 2 and waits until the first finishes and currentKey becomes 2.
        /// </summary>
        private async void ScheduleUpdate(Task task)
        {
            await Task.Delay(100);
            // Interlocked.Increment returns the new value, so two calls at the same time still get
            // distinct tickets.
            int keyId = Interlocked.Increment(ref myKey);

            // CanOpenUpdatePopup is the condition to wait for; ScheduleUpdateBreakCondition ends
            // the wait early.
            await TaskUtil.WaitUntilTrueOnMainThread(() => CanOpenUpdatePopup(keyId), ScheduleUpdateBreakCondition,
                100);
            // When the wait ends because this page stopped being the main page, the task never
            // runs, but currentKey is still advanced so tickets drawn after this one can proceed.
            if (ScheduleUpdateBreakCondition())
            {
                Interlocked.Increment(ref currentKey);
                return;
            }

            // Runs the popup code inline instead of on the scheduler, so it happens only now,
            // after the checks above.
            task.RunSynchronously();
            await Task.WhenAll(task);
            // Keeps the turn for three more seconds, so queued popups appear at least that far
            // apart.
            await Task.Delay(3000);
            Interlocked.Increment(ref currentKey);
        }

        private bool ScheduleUpdateBreakCondition()
        {
            // True once the app's main page is no longer this page, such as after a new MainPage
            // replaces it.
            return Application.Current.MainPage != this;
        }

        /// <summary>
        /// Only the ticket equal to currentKey may proceed. With no popup open, it proceeds even if
        /// the keyboard is showing. If any popup is open, the keyboard must be closed and none of
        /// the listed popup types may be open; other popup types don't block.
        /// </summary>
        private bool CanOpenUpdatePopup(int keyId)
        {
            if (keyId != currentKey)
                return false;
            if (!PopupManager.HasOpenedPopups)
                return true;

            return !KeyboardService.Service.IsOpen()
                   && PopupManager.FindOpenedPopup<ChangedUserInterestPopup>() == null
                   && PopupManager.FindOpenedPopup<ReflectPopup>() == null
                   && PopupManager.FindOpenedPopup<CompletedHabitStreakPopup>() == null
                   && PopupManager.FindOpenedPopup<PaymentConversionPopup>() == null
                   && PopupManager.FindOpenedPopup<CreateCustomHabitPopup>() == null
                   && PopupManager.FindOpenedPopup<HabitLevelUpPopup>() == null
                   && PopupManager.FindOpenedPopup<MilestoneCompletedPopup>() == null;
        }

        /// <summary>
        /// Sets both controls so the switcher and the tab bar show the same index.
        /// </summary>
        public void NavigateTo(int index)
        {
            Switcher.SelectedIndex = index;
            TabHost.SelectedIndex = index;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Only on iOS tablets: the switcher's bottom margin grows with the width scale, for
            // example a scale of 1.2 gives 65 × 0.2 = 13.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet)
            {
                double scale = ViewUtility.CalculateScaleForWidth(width);
                Switcher.Margin = new Thickness(0, 0, 0, 65 * (scale-1));
            }
            
            base.LayoutChildren(x, y, width, height);

            // Records the add button's width once, after the first layout pass has given it a real
            // Width.
            if (addHabitButtonInitialWidthRequest == null)
                addHabitButtonInitialWidthRequest = AddPrincipleButton.Width;
        }

        private void ShowLocalNotificationsPopups()
        {
            LoginModel.Instance.DeepLinkHelper.TryFetchAndClear(false);
        }

        private void RequestNotificationPermissions() 
        {
            // Asks for notification permission only when LastLoginTimestamp is above zero.
            if (LoginModel.Instance.LastLoginTimestamp <= 0) 
                return;
            
            NotificationManager.RequestPermissions();
        }
    
        public View GetSelectedPage()
        {
            // Assumes Switcher.Children lines up with the tab order and that a tab is selected
            // (index 0 or more).
            return Switcher.Children[TabHost.SelectedIndex];
        }
        
        private void TabHost_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SelectedIndex changes matter; other TabHost property changes are ignored.
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                AnalyticsTracker.SendEvent("ChangedNavigationIndex", "newIndex", TabHost.SelectedIndex.ToString());

                // Moves the switcher to the new tab, then calls TriggerOnSelected on the view that
                // is now shown, if there is one.
                Switcher.SelectedIndex = TabHost.SelectedIndex;
                View selectedView = Switcher.GetSelectedView();
                if (selectedView == null)
                    return;
                
                selectedView.TriggerOnSelected();
            }
        }

        /// <summary>
        /// Tags the pulse animation so StopPulseAddButton aborts only that animation on the button.
        /// </summary>
        private const string PULSE_ADD_BUTTON_TAG = "PulseAddButton";

        private int currentKey;
        private int myKey;
        private double? addHabitButtonInitialWidthRequest;
        public bool IgnoreMilestoneEvents;

        private async void AddPrincipleNavigationButton_Clicked(object sender, EventArgs e)
        {
            // The pulse stops only after the awaited Show call completes.
            await AddButtonNavigationPopup.Show();
            StopPulseAddButton();
        }

        public bool IsJourneySelected
        {
            get
            {
                // TabHost uses a negative index when nothing is selected; that counts as not on
                // the journey tab.
                if(TabHost.SelectedIndex < 0)
                    return false;
                return TabHost.Tabs[TabHost.SelectedIndex] == ProgressTab;
            }
        }

        public void ShowAddHabitButton()
        {
            // Uses opacity and IsEnabled, not IsVisible, so the button keeps its layout space
            // while hidden.
            AddPrincipleButton.IsEnabled = true;
            AddPrincipleButton.Opacity = 1;
        }
        
        public void HideAddButton()
        {
            AddPrincipleButton.IsEnabled = false;
            AddPrincipleButton.Opacity = 0;
        }
        
        public void ShowNavigation()
        {
            TabHost.IsVisible = true;
        }
        
        public void HideNavigation()
        {
            TabHost.IsVisible = false;
        }

        public void ShowNavigationOnlyWithAddButton()
        {
            TabHost.IsVisible = true;
            
            // Hides every tab item but keeps the bar and the add button visible.
            foreach (TabItem item in TabHost.Tabs)
            {
                item.IsVisible = false;
            }

            AddPrincipleButton.IsVisible = true;
        }

        public void ShowTabsForFirstSession()
        {
            
            // Makes every tab item visible again; the add button is left as it is.
            foreach (TabItem item in TabHost.Tabs)
            {
                item.IsVisible = true;
            }
        }

        public void PulseAddButton()
        {
            AnimationUtils.PulseAnimation(AddPrincipleButton, PULSE_ADD_BUTTON_TAG, 1200);
        }

        public void StopPulseAddButton()
        {
            AddPrincipleButton.AbortAnimation(PULSE_ADD_BUTTON_TAG);
        }
    }
}

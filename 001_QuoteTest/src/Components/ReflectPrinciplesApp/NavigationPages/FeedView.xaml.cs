/*
 * Shows the Feed tab as either a locked-feature placeholder or the tabbed feed, depending on
 * whether the Feed feature is unlocked. The check runs at construction, whenever the view gains a
 * parent, and whenever a habit is created, so unlocking by adding habits updates the screen.
 * Layout draws the content at a fixed design width and scales it to the real width. Tab host
 * selection changes are mirrored into the switcher.
 */
using Plugin.StoreReview;
using QuoteTest.Components.Habits;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms.CustomViews;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedView : ContentView
    {
        public FeedView()
        {
            InitializeComponent();
            UpdateFeatureVisibility();


            // OnParentSet removes this handler before adding it again, so attaching to a parent
            // still leaves a single subscription.
            HabitModel.Instance.OnHabitCreated += OnHabitCreated;
            

            // leaderboards

            if (!AppMechanics.Instance.leaderboardSettings.enabled)
            {
                // With leaderboards disabled, the title shows the notification bell in place of
                // the leaderboard icon.
                LeaderboardsIcon.IsVisible = false;
                title.IsNotificationBellVisible = true;
            }
            
        }

        private void OnHabitCreated(HabitWrapper obj)
        {
            UpdateFeatureVisibility();
        }


        ~FeedView()
        {
            HabitModel.Instance.OnHabitCreated -= OnHabitCreated;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Removing first keeps at most one handler across repeated parent changes; when the
            // view is detached (Parent null), it stays removed.
            HabitModel.Instance.OnHabitCreated -= OnHabitCreated;
            if (Parent != null)
            {
                HabitModel.Instance.OnHabitCreated += OnHabitCreated;
                UpdateFeatureVisibility();
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at MadeForWidth with height divided by scale, then MainHolder
            // is scaled back up; e.g. scale 2 and height 800 lay out at height 400, drawn at 800.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private async void UpdateFeatureVisibility(bool animate = false)
        {
            bool unlocked = ProgressionUtil.IsFeatureUnlocked(FeatureId.Feed);

            ScreenLockedHolder.IsVisible = !unlocked;
            GridContainer.IsVisible = unlocked;

            // Only sets the first tab when nothing is selected yet, so later rechecks keep the
            // user's current tab.
            if (unlocked && Switcher.SelectedIndex < 0)
            {
                Switcher.SelectedIndex = 0;
                TabHost.SelectedIndex = 0;
            }

            if (!unlocked)
            {
                LockedInfo lockedInfo = new LockedInfo();
                FeatureInfo info = FeatureInfos.GetFeatureInfoById(FeatureId.Feed);
                lockedInfo.FeatureName = info.Title;
                lockedInfo.FeatureDescription = info.Description;
                lockedInfo.ImageSource = "feed_locked.jpg";

                var constraint = AppMechanics.Instance.featureInfos.GetHabitConstraintsForFeature(FeatureId.Feed);
                // NumOfHabitsNeeded is left unset when Feed has no habit constraint.
                if (constraint != null)
                {
                    lockedInfo.NumOfHabitsNeeded = constraint.NumOfHabits;
                }


                ScreenLockedHolder.BindingContext = lockedInfo;

                // The placeholder is loaded only once; later calls just replace its binding
                // context. If animated, it appears after a one-second delay with a 400 ms fade.
                if (!ScreenLockedHolder.IsLoaded)
                {
                    ScreenLockedHolder.LoadView();

                    if (animate)
                    {
                        ScreenLockedHolder.Opacity = 0;

                        await Task.Delay(1000);
                        await ScreenLockedHolder.FadeTo(1, 400);
                    }
                }
            }
        }

        

        private async void LeaderboardsIcon_OnTapped(object sender, EventArgs e)
        {
            if (await ProgressionUtil.CanUseFeature(FeatureId.Leaderboards, GoPremiumReason.Leaderboards))
            {
                await Components.Popups.Leaderboards.LeaderboardsPopup.Show();
            }
        }

        private void TabHost_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to SelectedIndex are handled.
            if (TabHostView.SelectedIndexProperty.PropertyName.Equals(e.PropertyName))
            {
                // Uses the newly selected index, so a loaded saved-feed page is reset as it is
                // switched to.
                var view = Switcher.Children[TabHost.SelectedIndex] as LazyView<Feed.FeedPageSaved>;
                if (view != null && view.IsLoaded)
                {
                    if (view.Content is Feed.FeedPageSaved savedView)
                    {
                        savedView.Reset();
                    }
                }

                Switcher.SelectedIndex = TabHost.SelectedIndex;
            }
        }
    }
}

/*
 * A full-screen modal popup that steps the user through a list of principles one card at a time,
 * with a timed progress animation running on each card. A reflection is finished when a card's
 * timer completes or a note is submitted: FinishedReflection records a reflection or note through
 * PrinciplesModel, and GoToNextPrinciple plays the point and level-bar animations if something was
 * recorded, fills that card's progress, and then either advances or removes the popup after the
 * last card. Taps go forward or back only when no habit was passed in. requestedToLeft and
 * reflectedOnce link the navigation and close paths, and on close the related habit's score is
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using PanCardView.EventArgs;
using QuoteTest.Components.Popups.Habits.LevelUp;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Principles;
using QuoteTest.Components.Utilities.CustomEffects;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Enums;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuoteTest.Components.Popups.ReflectPopup
{
    public partial class ReflectPopup : RPopup
    {
        /// <summary>
        /// Signature matches OnFinishedProgressAnimation: the value reached and whether the
        /// animation was cancelled.
        /// </summary>
        public delegate void FinishedProgressAnimation(double value, bool isCancelled);

        /// <summary>
        /// Items source of CubeView, so CubeView.SelectedIndex indexes into this list and into
        /// ProgressBarController.
        /// </summary>
        private IList<PrincipleWrapper> principles;

        /// <summary>
        /// UserPlayerPrefs key; once present, the skip confirmation alert is no longer shown.
        /// </summary>
        private const string SkipTutorialKey = "SkipTutorialKey";
        /// <summary>
        /// When non-null, tap navigation is ignored, the close icon is hidden, and this habit is
        /// scored on close.
        /// </summary>
        private HabitWrapper reflectHabit;
        /// <summary>
        /// Day used for the habit score update on close; null is replaced with today's midnight in
        /// OnClose.
        /// </summary>
        private DateTime? dateTime;

        /// <summary>
        /// Set by OnReflected; with no habit passed in, OnClose fetches the reflect habit only when
        /// this is true.
        /// </summary>
        private bool reflectedOnce;

        /// <summary>
        /// Set when stepping back; the next finished-flow call or ItemAppeared clears it, and a
        /// finished-flow call arriving while it is set does not advance.
        /// </summary>
        private bool requestedToLeft;

        public ReflectPopup(IList<PrincipleWrapper> list, HabitWrapper habitWrapper, DateTime? dateTime)
        {
            InitializeComponent();

            principles = list;
            reflectHabit = habitWrapper;

            CubeView.ItemsSource = principles;

            // The progress bar is sized by the principle count, so it must match the list bound to
            // CubeView just above.
            ProgressBarController.Initialize(principles.Count);

            this.dateTime = dateTime;

            CloseIcon.IsVisible = habitWrapper == null;
        }

        /// <summary>
        /// Null when the current card view is not a ReflectPrincipleRenderer.
        /// </summary>
        private Renderers.ReflectPrincipleRenderer CurrentRenderer => CubeView.CurrentView as Renderers.ReflectPrincipleRenderer;

        private PrincipleWrapper CurrentPrinciple => CurrentRenderer?.BindingContext as PrincipleWrapper;

        /// <summary>
        /// The popup is built and pushed on the main thread; the returned task completes when the
        /// push completes, not when the popup closes.
        /// </summary>
        public static Task Show(IList<PrincipleWrapper> list, HabitWrapper habitWrapper = null, DateTime? dateTime = null)
        {
            return Device.InvokeOnMainThreadAsync(() => PopupManager.PushModalAsync(new ReflectPopup(list, habitWrapper, dateTime), true));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Keeps the display awake while per-card timers run; OnDisappearing turns this off
            // again.
            DeviceDisplay.KeepScreenOn = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeviceDisplay.KeepScreenOn = false;
        }

        /// <summary>
        /// Lays children out at the fixed design width ViewUtility.MadeForWidth and at height
        /// divided by scale, then scales MainHolder back up. For example, with scale 1.5 and height
        /// 900 the children get 600, which scales to 900. On iOS the top inset shifts y and both
        /// insets are removed from the height first.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeArea = On<iOS>().SafeAreaInsets();
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }

        public override async void OnClose()
        {
            base.OnClose();

            // Picks the passed habit first; otherwise the reflect habit, but only after at least
            // one reflection. Otherwise it is null and UpdateHabit does nothing.
            var currentReflectHabit = reflectHabit ?? (reflectedOnce ? ReflectUtil.GetReflectHabit() : null);

            if (dateTime == null)
            {
                dateTime = TimeUtil.GetTodayMidnight();
            }

            UpdateHabit(currentReflectHabit, dateTime.Value);
        }

        /// <summary>
        /// Reads streak and level before the score update and compares them afterwards. A level
        /// change takes precedence over a streak change. Each follow-up popup waits 500 ms first.
        /// ShowIfNeeded can return null, so its task is awaited only when present.
        /// </summary>
        private static async void UpdateHabit(HabitWrapper habitWrapper, DateTime dateTime)
        {
            if (habitWrapper != null)
            {
                int startingStreak = habitWrapper.CurrentStreak;
                int startingLevel = habitWrapper.Level;

                HabitModel.Instance.UpdateHabitScore(habitWrapper, dateTime, false);

                if (habitWrapper.Level != startingLevel)
                {
                    await Task.Delay(500);
                    await HabitLevelUpPopup.Show(habitWrapper);
                }
                else if (habitWrapper.CurrentStreak != startingStreak)
                {
                    await Task.Delay(500);
                    var showTask = CompletedHabitStreakPopup.ShowIfNeeded(habitWrapper);
                    if (showTask != null)
                        await showTask;
                }
            }
        }

        private void ReflectPrincipleRenderer_OnFinishedFlow(object sender, bool isReflected)
        {
            if (!requestedToLeft)
            {
                GoToNextPrinciple(isReflected);
            }
            else
            {
                requestedToLeft = false;
            }
        }

        /// <summary>
        /// The current renderer and principle are read before any await, so the animations target
        /// the card being left. Progress for that index is set to full whether or not anything was
        /// recorded.
        /// </summary>
        private async void GoToNextPrinciple(bool isReflected)
        {
            var renderer = CurrentRenderer;

            if (isReflected)
            {
                await OnReflected(renderer, CurrentPrinciple);
            }

            ProgressBarController.SetCurrentProgress(CubeView.SelectedIndex, 1);

            var nextIndex = CubeView.SelectedIndex + 1;

            // Past the last principle the popup removes itself; otherwise the outgoing card's
            // background animation is stopped and the form hidden before the index changes, and
            // CubeView_ItemAppeared restarts the timer for the new card.
            if (nextIndex >= principles.Count)
            {
                await PopupManager.RemovePageAsync(this, true);
            }
            else
            {
                CurrentRenderer?.StopBackgroundAnimation();
                HideReflectionForm();

                CubeView.SelectedIndex = nextIndex;
            }
        }

        /// <summary>
        /// Moves PointImage to the centre of the level bar while shrinking it to half size over 600
        /// ms. The target offset is the bar's screen position minus the image position minus half
        /// the bar size. Errors are sent to analytics, and the image is hidden and its translation
        /// reset in both cases.
        /// </summary>
        private async Task AnimateFlyingCurrency(Renderers.ReflectPrincipleRenderer renderer)
        {
            PointImage.Opacity = 1;

            try
            {
                var levelBarCoords = ViewUtility.GetScreenCoordinates(renderer.PrincipleComponent.LevelProgressBar);
                var topXTo = levelBarCoords.X - PointImage.X - (renderer.PrincipleComponent.LevelProgressBar.Width / 2f);
                var topYTo = levelBarCoords.Y - PointImage.Y - (renderer.PrincipleComponent.LevelProgressBar.Height / 2f);
                var up = PointImage.TranslateTo(topXTo, topYTo, 600);
                var down = PointImage.ScaleTo(0.5, 600);
                await Task.WhenAll(up, down);
            }
            catch(Exception e) 
            {
                AnalyticsTracker.TrackError(e);
            }

            PointImage.Opacity = 0;
            PointImage.TranslationX = 0;
            PointImage.TranslationY = 0;
        }

        private async Task AnimateLevelProgressBarChange(Renderers.ReflectPrincipleRenderer renderer, PrincipleWrapper principleWrapper)
        {
            // Compares the level now with the level computed from experience minus
            // reflectPrinciplePoints, so it assumes the reflection has already added those points.
            // With 10 points and 105 experience, a level boundary at 100 would give a different
            // level for 95, and the bar fills completely.
            var startingLevel = principleWrapper.CalculateLevel();
            var startingExperience = AppMechanics.Instance.principleSettings.CalculateLevel(principleWrapper.Experience -
                AppMechanics.Instance.principleSettings.reflectPrinciplePoints);

            bool isLevelUp = false;
            if (startingLevel != startingExperience)
            {
                renderer.AnimateLevelProgress(1);
                isLevelUp = true;
            }
            else
            {
                var progress = principleWrapper.GetLevelProgress();
                renderer.AnimateLevelProgress(progress);
            }

            await Task.Delay(800);

            // Only on level-up does the level text change, after the 800 ms fill, followed by an
            // extra 400 ms pause.
            if (isLevelUp)
            {
                renderer.UpdateLevelText();

                await Task.Delay(400);
            }
        }

        private async Task OnReflected(Renderers.ReflectPrincipleRenderer renderer, PrincipleWrapper principleWrapper)
        {
            reflectedOnce = true;
            await AnimateFlyingCurrency(renderer);
            await AnimateLevelProgressBarChange(renderer, principleWrapper);

        }

        void OnAddNotesTapped(object sender, EventArgs e)
        {
            ShowReflectionForm();
        }

        void OnAddNoteSwiped(object sender, SwipedEventArgs e)
        {
            ShowReflectionForm();
        }

        /// <summary>
        /// Pauses the timer so the card does not auto-advance while the note form is open.
        /// </summary>
        private void ShowReflectionForm()
        {
            StopProgressAnimation();
            GoToAddNotesState();
        }

        void TapOutsideOfReflectionForm(object sender, EventArgs e)
        {
            if (IsInReflectionForm())
            {
                HideReflectionForm();
                StartProgressAnimation();
            }
        }

        void ReflectPrincipleRenderer_OnLongPressedStart(object sender, EventArgs e)
        {
            // Long presses during CubeView's automatic interaction leave the timer running.
            if (CubeView.IsAutoInteractionRunning)
            {
                return;
            }

            StopProgressAnimation();
        }

        void ReflectPrincipleRenderer_OnLongPressedEnd(object sender, EventArgs e)
        {
            // Releasing a long press always resumes the timer, and closes the note form if it is
            // open.
            StartProgressAnimation();

            if (IsInReflectionForm())
            {
                HideReflectionForm();
            }
        }

        private void StopProgressAnimation()
        {
            ProgressBarController.StopProgressAnimation();
        }

        private async void OnIconClicked(object sender, EventArgs e)
        {
            StopProgressAnimation();
            // Marks the current card as skipped before the popup removes itself.
            CurrentRenderer?.OnSkip();

            await PopupManager.RemovePageAsync(this, true);
        }

        public void StartProgressAnimation()
        {
            ProgressBarController.StartAnimation(CubeView.SelectedIndex, CubeView.SelectedItem as PrincipleWrapper);
        }

        private async void OnFinishedProgressAnimation(double value, bool canceled)
        {
            // Only a natural completion finishes the card, with no text and marked not public;
            // cancellations from pausing are ignored.
            if (!canceled)
            {
                await FinishedReflection(null, false);
            }
        }

        /// <summary>
        /// If the principle can be reflected, a reflection is recorded even with null text;
        /// otherwise non-empty text is saved as a note. If neither applies, isReflect stays false
        /// and no point animation plays. It advances through the finished-flow handler, so a
        /// pending step back absorbs it.
        /// </summary>
        private async Task FinishedReflection(string reflectionText, bool isPublic)
        {
            var principle = CurrentPrinciple;
            
            bool isReflect = false;

            if (principle.CanReflect())
            {
                isReflect = true;
                await PrinciplesModel.Instance.ReflectOnPrinciple(principle, reflectionText, isPublic);
            }
            else if (!string.IsNullOrEmpty(reflectionText))
            {
                isReflect = true;
                await PrinciplesModel.Instance.AddNoteOnPrinciple(principle, reflectionText, isPublic);
            }

            ReflectPrincipleRenderer_OnFinishedFlow(this, isReflect);
        }

        /// <summary>
        /// Enabled only when the trimmed text reaches minReflectionLength; with a minimum of 10, "
        /// hello  " trims to 5 characters and stays disabled.
        /// </summary>
        private void UpdateBtnSubmit()
        {
            if (string.IsNullOrEmpty(NoteEditor.Text))
            {
                BtnSubmitNote.IsEnabled = false;
            }
            else
            {
                var text = NoteEditor.Text.Trim();
                BtnSubmitNote.IsEnabled = !string.IsNullOrEmpty(text) && text.Length >= AppMechanics.Instance.principleSettings.minReflectionLength;
            }
        }

        private bool IsInReflectionForm()
        {
            return NoteEditorHolder.IsVisible;
        }

        private void HideReflectionForm()
        {
            NoteTeaser.Opacity = 1;
            NoteTeaser.IsEnabled = true;
            NoteTeaser.IsVisible = true;
            NoteEditorHolder.IsVisible = false;

            var padding = AddNoteFrame.Padding;
            // The collapsed form uses bottom padding 60 and is shifted down 52; GoToAddNotesState
            // undoes both, using padding 10 and no shift.
            AddNoteFrame.Padding = new Thickness(padding.Left, padding.Top, padding.Right, 60);
            AddNoteFrame.TranslationY = 52;
        }

        private void GoToAddNotesState()
        {
            var padding = AddNoteFrame.Padding;
            AddNoteFrame.Padding = new Thickness(padding.Left, padding.Top, padding.Right, 10);

            AddNoteFrame.TranslationY = 0;

            NoteEditorHolder.Opacity = 1;
            NoteEditorHolder.IsVisible = true;
            NoteTeaser.IsVisible = false;

            // The public switch is shown only when the Feed feature is unlocked; otherwise it is
            // hidden and forced off, so notes are not shared.
            if(!ProgressionUtil.IsFeatureUnlocked(FeatureId.Feed))
            {
                IsPublicHolder.IsVisible = false;
                IsPublicSwitch.IsToggled = false;
            }
            else
            {
                IsPublicHolder.IsVisible = true;
                IsPublicSwitch.IsToggled = AppMechanics.Instance.feedSettings.defautlShareToFeedToggleValue;
            }

            // Each opening starts with an empty editor and a disabled submit button.
            NoteEditor.Text = null;
            UpdateBtnSubmit();

            // Focus is requested in a later main-thread callback after a 1 ms delay, once the
            // editor has been made visible.
            Device.InvokeOnMainThreadAsync(async () =>
            {
                await Task.Delay(1);
                NoteEditor.Focus();
            });  
        }

        private void ReflectionText_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateBtnSubmit();
        }

        void OnBtnCloseNoteFormClicked(object sender, EventArgs e)
        {
            HideReflectionForm();
            StartProgressAnimation();
        }

        private async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // Disabled at once so repeated taps cannot submit the same note twice while saving
            // runs.
            BtnSubmitNote.IsEnabled = false;
            await FinishedReflection(NoteEditor.Text, IsPublicSwitch.IsToggled);
        }

        /// <summary>
        /// Hides the background as the card starts to appear; CubeView_ItemAppeared fades it back
        /// in.
        /// </summary>
        void CubeView_ItemAppearing(PanCardView.CardsView view, ItemAppearingEventArgs args)
        {
            (CubeView.CurrentView as Renderers.ReflectPrincipleRenderer).PrincipleComponent.BackgroundImage.IsVisible = false;
        }

        void CubeView_ItemAppeared(PanCardView.CardsView view, ItemAppearedEventArgs args)
        {
            var renderer = CurrentRenderer;

            var principleComponent = renderer.PrincipleComponent;
            // Cards without an animated background reload the image and fade it in over 250 ms.
            if (!principleComponent.AnimatedBackgroundEnabled)
            {
                principleComponent.BackgroundImage.FadeAnimationEnabled = false;
                principleComponent.ReloadImage();
                principleComponent.BackgroundImage.Opacity = 0;
                principleComponent.BackgroundImage.IsVisible = true;
                principleComponent.BackgroundImage.FadeTo(1, 250);
            }

            if(requestedToLeft)
            {
                requestedToLeft = false;
            }

            NoteTeaser.Opacity = 1;
            NoteTeaser.IsEnabled = true;

            StartProgressAnimation();
            ProgressBarController.StartAnimation(view.SelectedIndex, renderer.BindingContext as PrincipleWrapper);
        }

        /// <summary>
        /// Acts only on touch release. An open form is closed first. Touches during CubeView's
        /// automatic interaction, or with a habit attached, are ignored. Otherwise the right half
        /// goes forward and the left half goes back.
        /// </summary>
        private void TouchEffect_TouchAction(object sender, TouchActionEventArgs args)
        {
            if (args.Type == TouchActionType.Released)
            {
                if (IsInReflectionForm())
                {
                    HideReflectionForm();
                    StartProgressAnimation();
                }
                else if (CubeView.IsAutoInteractionRunning)
                {
                    return;
                }
                else if (reflectHabit != null)
                {
                    return;
                }
                else
                {
                    if (IsClickedNext(args.Location))
                    {
                        // The key is stored before the alert appears, so the confirmation shows
                        // only once, even if the user declines.
                        if (!UserPlayerPrefs.HasKey(SkipTutorialKey))
                        {
                            UserPlayerPrefs.Add(SkipTutorialKey, 1);
                            StopProgressAnimation();
                            AlertUtil.ShowYesNo("Yes", "Not Really", "If you skip reflecting, your principle will not gain points for level up. Do you want to continue?", OnSkipAlertAction);
                        }
                        else
                        {
                            Skip();
                        }
                    }
                    else if(CubeView.SelectedIndex > 0)
                    {
                        // Stepping back resets the progress of both the current and the previous
                        // card to zero. requestedToLeft keeps a finished-flow call made during the
                        // switch from advancing again.
                        requestedToLeft = true;
                        StopProgressAnimation();
                        ProgressBarController.SetCurrentProgress(CubeView.SelectedIndex, 0);
                        CurrentRenderer?.StopBackgroundAnimation();
                        CubeView.SelectedIndex = CubeView.SelectedIndex - 1;
                        ProgressBarController.SetCurrentProgress(CubeView.SelectedIndex, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Confirming skips the card; declining resumes the paused timer.
        /// </summary>
        private void OnSkipAlertAction(bool confirmed)
        {
            if (confirmed)
            {
                Skip();
            }
            else
            {
                StartProgressAnimation();
            }
        }

        /// <summary>
        /// Skipping finishes the flow with false, so no reflection is recorded and no points are
        /// animated.
        /// </summary>
        private void Skip()
        {
            StopProgressAnimation();
            CurrentRenderer.OnSkip();

            ReflectPrincipleRenderer_OnFinishedFlow(this, false);
        }

        /// <summary>
        /// Counts a touch at or right of the horizontal middle as "next"; with width 400, x = 200
        /// goes forward.
        /// </summary>
        private bool IsClickedNext(Point point)
        {
            return point.X >= Width / 2f;
        }

        private async void BtnPrinciplePreviewPopupClicked(object sender, EventArgs e)
        {
            // Disabled while the preview is open so it cannot be opened twice; re-enabled when
            // Show's task completes.
            BtnPrinciplePreview.IsEnabled = false;
            await PrinciplePreviewPopup.Show(CurrentPrinciple, MoveAnimationOptions.Bottom, Principles.PreviewPopup.NoteStatus.ViewNotes, null, false);
            BtnPrinciplePreview.IsEnabled = true;
        }
    }
}

/*
 * Guides the user through weighing a written decision against a chosen list of principles, then
 * shows a score. The Next button and the list-choice callback both go through GoToNextStep, which
 * uses currentDecisionStep to pick the next stage: choose a list, rate each principle in turn,
 * then view results. Skip either moves past a principle without recording it or opens the answers
 * view. currentPrincipleIndex and principleScores are shared by the rating and results stages. The
 * finished entry is sent through DecisionMakingModel once, when the results are first shown.
 */
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Popups.Principles;

namespace QuoteTest.Components.Popups.DecisionMaking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecisionMakingPopup : PopupPage
    {
        /// <summary>
        /// Starts at the enum's default value, which GoToNextStep reads as "nothing chosen yet".
        /// </summary>
        private DecisionStep currentDecisionStep;
        private PrincipleListWrapper chosenPrincipleList;

        /// <summary>
        /// Starts at -1 so that the first increment in ShowNextPrincipleStep points at principle 0.
        /// </summary>
        private int currentPrincipleIndex = -1;

        /// <summary>
        /// Gets one entry per validated principle and none for a skipped one, so it can be shorter
        /// than the chosen list.
        /// </summary>
        private List<OnePrincipleScore> principleScores = new List<OnePrincipleScore>();

        /// <summary>
        /// Makes CreateEntry run at most once for this popup, even if the results stage is shown
        /// again.
        /// </summary>
        private bool sentToServer;
        public DecisionMakingPopup()
        {
            InitializeComponent();

            PageTitle.TitleText = FeatureInfos.GetFeatureInfoById(FeatureId.DecisionMaking).Title;

            BackgroundImage.Success += BackgroundImage_Success;
        }

        ~DecisionMakingPopup()
        {
            // Detaches the handler attached in the constructor.
            BackgroundImage.Success -= BackgroundImage_Success;
        }

        /// <summary>
        /// Sets the image height so it keeps its original aspect ratio at the current width. For
        /// example, a 1000 wide by 2000 high image gives a ratio of 2, so at width 360 the height
        /// becomes 720.
        /// </summary>
        private void BackgroundImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            if (e.ImageInformation != null)
            {
                double imageOriginalAspectRatio = (double)e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;
                Device.InvokeOnMainThreadAsync(() =>
                {
                    BackgroundImage.HeightRequest = imageOriginalAspectRatio * BackgroundImage.Width;
                });
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Lays the content out at the fixed ViewUtility.MadeForWidth and then scales it to
            // fit. On iOS, x is shifted by half the extra width and the safe-area insets are
            // removed from y and height.
            double scale = ViewUtility.CalculateScaleForWidth(width);

            double scaledHeight, heightDifference;

            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                double maxWidth = width - ViewUtility.MadeForWidth;
                x += maxWidth * 0.5;
                y += safeAreaInsets.Top;
                height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
            }

            scaledHeight = height - ViewUtility.GetStatusBarHeight() - ButtonsHolder.Height;
            // Extra height that scaling adds. For example, scaledHeight 600 at scale 1.2 gives 720
            // - 600 = 120, and the bottom margin becomes 120 / 1.2 = 100 in unscaled units.
            heightDifference = (scaledHeight * scale) - scaledHeight;

            PrincipleForm.HeightRequest = FormHolder.Height;
            PrincipleForm.Margin = new Thickness(0, 0, 0, heightDifference / scale);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainContent.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            ButtonsHolder.ScaleY = scale;

            // Reloading fires Success again, so the background height is recalculated for the new
            // width.
            BackgroundImage.ReloadImage();
        }

        public static Task Show()
        {
            DecisionMakingPopup popupPage = new DecisionMakingPopup();

            return PopupManager.PushModalAsync(popupPage, true);
        }

        private void OnBtnNextClicked(object sender, EventArgs eventArgs)
        {
            GoToNextStep();
        }

        /// <summary>
        /// Each branch moves to the next stage. The list-choice stage waits for the popup callback,
        /// which calls this method again.
        /// </summary>
        private async void GoToNextStep()
        {
            if (currentDecisionStep == default(DecisionStep))
            {
                ChosePrincipleListStep();
            }
            else if (currentDecisionStep == DecisionStep.ChosingPrincipleList)
            {
                ShowNextPrincipleStep();
            }
            else if (currentDecisionStep == DecisionStep.ValidatePrinciple)
            {
                OnValidatedPrinciple();
            }
            else if (currentDecisionStep == DecisionStep.Results)
            {
                await PopupManager.RemovePageAsync(this, true);
            }
        }

        /// <summary>
        /// In the rating stage this moves on without adding a score. In the results stage it opens
        /// the answers. In any other stage it does nothing.
        /// </summary>
        private void OnSkipClicked(object sender, EventArgs e)
        {
            if(currentDecisionStep == DecisionStep.ValidatePrinciple)
            {
                ShowNextPrincipleStep();
            }
            else if(currentDecisionStep == DecisionStep.Results)
            {
                ShowAnswers();
            }
        }

        /// <summary>
        /// Relies on currentPrincipleIndex still pointing at the principle on screen, so the score
        /// must be recorded before ShowNextPrincipleStep increments it.
        /// </summary>
        private void OnValidatedPrinciple()
        {
            PrincipleWrapper currentPrinciple = chosenPrincipleList.Principles[currentPrincipleIndex];

            principleScores.Add(new OnePrincipleScore()
            {
                principleId = currentPrinciple.Id,
                principleText = currentPrinciple.Title,
                score = SentimentProgressBar.CurrentStep
            });

            ShowNextPrincipleStep();
        }

        /// <summary>
        /// The editor is hidden here, but later stages still read its Text as the decision.
        /// </summary>
        private async void ChosePrincipleListStep()
        {
            currentDecisionStep = DecisionStep.ChosingPrincipleList;

            DecisionEditor.IsVisible = false;
            BtnNext.IsVisible = false;
            HistoryIcon.IsVisible = false;

            await ChoosePrincipleListPopup.Show(false, DecisionMakingModel.Instance.GetPossiblePrincipleLists(), DecisionMakingPrincipleListRenderer_OnClicked);
        }

        private void DecisionMakingPrincipleListRenderer_OnClicked(PrincipleListWrapper e)
        {
            // Stores the list before re-entering GoToNextStep, which is now in the list-choice
            // stage and shows the first principle.
            chosenPrincipleList = e;

            GoToNextStep();
        }

        private void ShowNextPrincipleStep()
        {
            BtnNext.IsVisible = true;
            BtnSkip.IsVisible = true;
            PrincipleForm.IsVisible = true;

            UserDecision.Text = DecisionEditor.Text;

            // An empty or null decision shows an italic placeholder in place of the text.
            if (string.IsNullOrEmpty(DecisionEditor.Text))
            {
                UserDecision.FontAttributes = FontAttributes.Italic;

                UserDecision.Text = "You did not write your decision...";
            }

            BackgroundImage.IsVisible = false;

            currentDecisionStep = DecisionStep.ValidatePrinciple;

            SentimentProgressBar.MinValue = AppMechanics.Instance.decisionMakingSettings.minScore;
            SentimentProgressBar.MaxValue = AppMechanics.Instance.decisionMakingSettings.maxScore;

            // Every principle starts at step 5, whatever the configured min and max are.
            SentimentProgressBar.CurrentStep = 5;

            FormHolder.ForceLayout();

            currentPrincipleIndex++;

            // For a list of 3, calls leave the index at 0, 1 and 2 and show "1/3" to "3/3". The
            // fourth call reaches 3 and switches to results, which overwrites the
            // ValidatePrinciple state set above.
            if (currentPrincipleIndex >= chosenPrincipleList.Principles.Count)
            {
                ShowResultsStep();

                return;
            }

            PrincipleWrapper currentPrinciple = chosenPrincipleList.Principles[currentPrincipleIndex];

            PrincipleText.Text = currentPrinciple.Title;
            PrincipleText.FontSize = PrincipleUtil.GetFontSizeBasedOnText(currentPrinciple.Title);

            CurrentIndexLabel.Text = (currentPrincipleIndex + 1).ToString() + "/" + chosenPrincipleList.Principles.Count.ToString();

            SentimentFrame.Opacity = 0;

            SentimentFrame.FadeTo(1, 250);
        }

        /// <summary>
        /// Buttons stay hidden and disabled until the animations end, so Finish and Answers can't
        /// be pressed mid-animation.
        /// </summary>
        private async void ShowResultsStep()
        {
            currentDecisionStep = DecisionStep.Results;

            SentimentFrame.IsVisible = false;
            ResultPreview.IsVisible = true;

            CurrentIndexLabel.IsVisible = false;

            ResultSummaryLabel.IsVisible = true;
            ResultSummaryLabel.Opacity = 0;

            ButtonsHolder.Opacity = 0;
            ButtonsHolder.IsEnabled = false;

            int userScoreSum = 0;
            for (int i = 0; i < principleScores.Count; i++)
            {
                userScoreSum += principleScores[i].score;
            }

            // The maximum counts only recorded scores. For example, scores 7, 5 and 9 with
            // MaxValue 10 give 21 of 30, so progress is 0.7.
            int maxScore = principleScores.Count * SentimentProgressBar.MaxValue;

            // If every principle was skipped, maxScore is 0. Nothing is sent, the result shows 0,
            // and Skip is hidden.
            if (maxScore != 0)
            {
                if (!sentToServer)
                {
                    sentToServer = true;

                    DecisionMakingModel.Instance.CreateEntry(DecisionEditor.Text, principleScores);
                }

                double progress = (double)userScoreSum / maxScore;

                uint animationLength = 2000;
                Easing animationEasing = Xamarin.Forms.Easing.Linear;

                ResultsProgressBar.Progress = 0;
                ResultsProgressBar.AnimatedProgress = progress;
                ResultsProgressBar.AnimationEasing = animationEasing;
                ResultsProgressBar.AnimationLength = animationLength;
                ResultsProgressBar.StartProgressToAnimation();

                // Counts the label up from 0 to the sum with the same length and easing as the
                // bar, truncating each value to an int.
                Animation numberLabelAnimation = new Animation(d =>
                {
                    ResultLabel.Text = ((int)d).ToString();
                }, 0, userScoreSum, animationEasing);

                numberLabelAnimation.Commit(this, "ResultLabelAnimation", length: animationLength, rate: 50, easing: animationEasing);

                MaxScoreLabel.Text = "of " + maxScore;

                // Waits for both animations to finish before revealing the summary.
                await Task.Delay((int)animationLength);

                ResultSummaryLabel.Opacity = 1;

                ResultSummaryLabel.Text = GetResultsSummaryLabel(progress);
            }
            else
            {
                BtnSkip.IsVisible = false;

                MaxScoreLabel.Text = "of " + maxScore;
                ResultLabel.Text = "0";
            }

            BtnSkip.Text = "ANSWERS";
            BtnNext.Text = "FINISH";

            ButtonsHolder.Opacity = 1;
            ButtonsHolder.IsEnabled = true;
        }

        private async void ShowAnswers()
        {
            // Builds an entry from the current decision text and recorded scores only for display.
            // Nothing is sent here.
            DecisionMakingEntry currentEntry = new DecisionMakingEntry()
            {
                decisionText = DecisionEditor.Text,
                scores = principleScores
            };

            await DecisionEntryPopup.Show(currentEntry, false);
        }

        /// <summary>
        /// Thresholds are inclusive. For example, 0.4 is "not aligned", 0.5 is "think more", and
        /// 0.7 is "aligned".
        /// </summary>
        string GetResultsSummaryLabel(double progress)
        {
            if(progress <= 0.4)
            {
                return "Your decision is not aligned with your principles.";
            }
            else if(progress <= 0.55)
            {
                return "You should think more about this decision.";
            }
            else
            {
                return "Your decision is aligned with your principles!";
            }
        }

        private async void OnHistoryClicked(object sender, EventArgs e)
        {
            // Disabled while the history popup is open, so repeated taps can't open it twice. It
            // is re-enabled once Show's task completes.
            HistoryIcon.IsEnabled = false;

            AnimationUtils.ButtonClickAnimation(HistoryIcon);

            await DecisionHistoryPopup.Show();

            HistoryIcon.IsEnabled = true;
        }
    }
}

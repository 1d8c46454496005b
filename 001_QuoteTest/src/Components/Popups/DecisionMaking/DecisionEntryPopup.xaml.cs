/*
 * Shows one decision-making entry in a modal popup with its decision text, its list of scores, a
 * total-score gauge, a close button and an optional delete button. The static Show method builds
 * the page and pushes it through PopupManager. Deleting first asks for confirmation, and the
 * answer callback removes the entry from DecisionMakingModel by id and then closes the page.
 */
using Acr.UserDialogs;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;

namespace QuoteTest.Components.Popups.DecisionMaking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecisionEntryPopup : PopupPage
    {
        /// <summary>
        /// Kept so the delete callback can find the entry's id after construction.
        /// </summary>
        DecisionMakingEntry entry;

        public DecisionEntryPopup(DecisionMakingEntry decisionMakingEntry, bool showDeleteButton = true)
        {
            InitializeComponent();
            // UpdateView reads only its argument, so it can run before the field is assigned.
            UpdateView(decisionMakingEntry);
            entry = decisionMakingEntry;

            ScoresList.ChildAdded += ScoresList_ChildAdded;
            BtnDelete.IsVisible = showDeleteButton;
        }

        ~DecisionEntryPopup()
        {
            ScoresList.ChildAdded -= ScoresList_ChildAdded;
        }

        private void ScoresList_ChildAdded(object sender, ElementEventArgs e)
        {
        }

        void UpdateView(DecisionMakingEntry decisionMakingEntry)
        {
            DecisionLabel.Text = decisionMakingEntry.decisionText;
            // A null or empty decision text is replaced by an italic placeholder.
            if (string.IsNullOrEmpty(decisionMakingEntry.decisionText))
            {
                DecisionLabel.Text = "You did not write your decision...";
                DecisionLabel.FontAttributes = FontAttributes.Italic;
            }

            ScoresList.ItemsSource = decisionMakingEntry.scores;

            int totalScore = decisionMakingEntry.GetScore();
            TotalScore.LevelText = totalScore.ToString();
            // The gauge fraction is the total over the highest reachable score: for example, 3
            // scores with maxScore 5 and a total of 12 give 12 / 15 = 0.8.
            TotalScore.Progress = (double)totalScore / (double)(decisionMakingEntry.scores.Count * AppMechanics.Instance.decisionMakingSettings.maxScore);
        }

        public static Task Show(DecisionMakingEntry decisionMakingEntry, bool showDeleteButton = true)
        {
            return PopupManager.PushModalAsync(new DecisionEntryPopup(decisionMakingEntry, showDeleteButton), true);
        }

        private async void BtnClose_Clicked(object sender, System.EventArgs e)
        {
            // Disabling the button stops a second tap from starting another removal while the
            // first is awaited.
            BtnClose.IsEnabled = false;
            await PopupManager.RemovePageAsync(this, true);
        }

        private void BtnDelete_Clicked(object sender, System.EventArgs e)
        {
            // Stays disabled while the confirmation dialog is open and is re-enabled only on a
            // "Not Really" answer.
            BtnDelete.IsEnabled = false;
            var confirmConfig = new ConfirmConfig();
            confirmConfig.OkText = "Yes";
            confirmConfig.CancelText = "Not Really";
            confirmConfig.Title = "Are you sure that you want to delete this decision history?";
            // Receives true for "Yes" and false for "Not Really".
            confirmConfig.OnAction = OnDeleteAnswer;
            UserDialogs.Instance.Confirm(confirmConfig);
        }

        async void OnDeleteAnswer(bool confirmed)
        {
            if (confirmed)
            {
                DecisionMakingModel.Instance.DeleteDecisionEntry(entry.id);
                await PopupManager.RemovePageAsync(this, true);
            }
            else
            {
                BtnDelete.IsEnabled = true;
            }
        }
    }
}

/*
 * Shows one row of a community score leaderboard for an account. When the binding context becomes
 * an account record, the row fills its username, score, archetype icon and rank number from it.
 * Tapping the row opens the account popup for that account's user message.
 */
using System;
using QuoteTest.Components.Popups.AccountInfo;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Archetypes;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Leaderboards.Renderers
{
    using AccountInfo = QuoteTest.Scripts.Messages.AccountInfo;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunityScoreLeaderboardRenderer : ContentView
    {
        public CommunityScoreLeaderboardRenderer()
        {
            InitializeComponent();
        }
        
        
        #region Private Methods

        private void UpdateView(AccountInfo accountInfo)
        {
            UpdateUsername(accountInfo);
            UpdateCommunityScore(accountInfo);
            UpdateArchetype(accountInfo);
            UpdateIndex();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
                
            // Null or any other context type skips the update, so the labels keep their previous
            // values.
            if (BindingContext is AccountInfo accountInfo)
            {
                UpdateView(accountInfo);
            }
        }
        
        private void UpdateUsername(AccountInfo accountInfo)
        {
            UsernameLabel.Text = accountInfo.userMsg.username;
        }

        private void UpdateArchetype(AccountInfo accountInfo)
        {
            // An unlocked archetype is picked from an interest chart built from the user's
            // interest message and principles; otherwise the shared locked icon from the app
            // settings is shown.
            if (ArchetypeUtil.IsArchetypeUnlocked(accountInfo.GetPrinciples()))
            {
                ArchetypeData archetype = ArchetypeUtil.FindArchetype(
                    UserInterestModel.CreateUserInterestChartFromPrinciples(accountInfo.userInterestMsg,
                        accountInfo.GetPrinciples()));
                ArchetypeIcon.Source =
                    (ImageSource) ArchetypeUtil.GetArchetypeImageSource(archetype);
            }
            else
            {
                ArchetypeIcon.Source = (ImageSource) ArchetypeUtil.GetArchetypeImageSource(AppMechanics.Instance.archetypeSettings.Locked);
            }
            
        }

        private void UpdateIndex()
        {
            // Adds one to the collection index, so an index of 0 is shown as "1.".
            IndexLabel.Text = $"{this.FindIndexInCollection() + 1}.";
        }
        
        private void UpdateCommunityScore(AccountInfo accountInfo)
        {
            CommunityScoreLabel.Text = $"{accountInfo.communityScore}";
        }

        #endregion

        #region Callbacks

        private async void OnTapped(object sender, EventArgs e)
        {
            // The context is checked again at tap time, so a rebound row opens the current
            // account.
            if (BindingContext is AccountInfo accountInfo)
            {
                await AccountInfoPopup.Show(accountInfo.userMsg);
            }
        }
        
        #endregion
    }
}

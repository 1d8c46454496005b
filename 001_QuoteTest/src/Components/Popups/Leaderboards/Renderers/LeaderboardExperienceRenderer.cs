/*
 * Fills one leaderboard row from an account record each time its binding context is set to one,
 * and opens that account's popup when the row is tapped. A context change runs the username,
 * experience, archetype and rank updates in turn, reading shared settings from the AppMechanics
 * singleton.
 */
using QuoteTest.Components.Popups.AccountInfo;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Archetypes;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Leaderboards.Renderers
{
	using AccountInfo = QuoteTest.Scripts.Messages.AccountInfo;

	public partial class LeaderboardExperienceRenderer : ContentView
	{
		public LeaderboardExperienceRenderer()
		{
			InitializeComponent();
		}
		
		private void UpdateView(AccountInfo accountInfo)
		{
			UpdateUsername(accountInfo);
			UpdateExperience(accountInfo);
			UpdateArchetype(accountInfo);
			UpdateIndex();
		}
		
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
            
			// Any other context, including null, leaves the labels showing their previous values.
			if (BindingContext is AccountInfo accountInfo)
				UpdateView(accountInfo);
		}
		
		private void UpdateUsername(AccountInfo accountInfo)
		{
			UsernameLabel.Text = accountInfo.userMsg.username;
		}

		private void UpdateArchetype(AccountInfo accountInfo)
		{
			// A computed archetype is shown only when the account's principles unlock it,
			// otherwise the locked image from settings.
			if (ArchetypeUtil.IsArchetypeUnlocked(accountInfo.GetPrinciples()))
			{
				var chart = UserInterestModel.CreateUserInterestChartFromPrinciples(accountInfo.userInterestMsg, accountInfo.GetPrinciples());
                var currentArchetype = ArchetypeUtil.FindArchetype(chart);
				ArchetypeIcon.Source = ArchetypeUtil.GetArchetypeImageSource(currentArchetype);
			}
			else
			{
				ArchetypeIcon.Source = ArchetypeUtil.GetArchetypeImageSource(AppMechanics.Instance.archetypeSettings.Locked);
			}	
		}
		
		private void UpdateIndex()
		{
			// Zero-based position becomes a one-based rank, so position 0 shows "1.".
			IndexLabel.Text = (this.FindIndexInCollection() + 1).ToString() + ".";
		}
		
		private void UpdateExperience(AccountInfo accountInfo)
		{
			// Level is derived from raw experience through shared level settings.
			var level = AppMechanics.Instance.userLevelSettings.CalculateLevel(accountInfo.userMsg.experience);
			LevelLabel.Text = level.ToString();
			ExperienceLabel.Text = accountInfo.userMsg.experience.ToString();
		}

		private async void OnTapped(object sender, System.EventArgs e)
		{
			// Taps on a row without an account context do nothing.
			if(BindingContext is AccountInfo accountInfo)
				await AccountInfoPopup.Show(accountInfo.userMsg);
		}
	}
}

/*
 * Registration step that collects a username and hands Next clicks to a callback supplied through
 * Initialize. The Next button is enabled only while the entry holds non-whitespace text. The
 * "already have account" action opens a SecureAccountPopup, and on success the entry is filled
 * with UserModel.Instance.Username.
 */
using System;
using Xamarin.Forms;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Login
{
	public partial class RegistrationUsername : ContentView, ILoginStep
	{
		/// <summary>
		/// Null until Initialize runs, so a Next click before then does nothing.
		/// </summary>
		Action<object, EventArgs> goToNextStep;
		public string Username => UsernameEntry.Text;

		public RegistrationUsername ()
		{
			InitializeComponent();
		}

		public bool CanGoToNextStep()
		{
			// True only if the text has a non-whitespace character; null, "" and "   " all give
			// false.
			return !(string.IsNullOrWhiteSpace(UsernameEntry.Text) || string.IsNullOrEmpty(UsernameEntry.Text));
		}

		public void Initialize(LoginSettings settings, string username, Action<object, EventArgs> goToNext)
		{
			// Only the callback is kept; settings and username are unused here.
			goToNextStep = goToNext;
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);
			// Lays children out at a fixed width of 414, then scales MainHolder by the factor
			// computed from the real width.
			base.LayoutChildren(x, y, 414d, height);
			MainHolder.Scale = scale;
		}

		public bool HasNextStep()
		{
			return true;
		}

		void OnUsernameChanged(object obj, EventArgs eventArgs)
		{
			BtnNext.IsEnabled = CanGoToNextStep();
		}

		void OnBtnNextClicked(object obj, EventArgs eventArgs)
		{
			goToNextStep?.Invoke(obj, eventArgs);
		}

		async void btnAlreadyHaveAccount_Clicked(object sender, EventArgs e)
		{
			UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.IAlreadyHaveAccount);
			await PopupManager.PushModalAsync(new SecureAccountPopup(false, () => OnSuccessLoginWithEmail()));
		}

		void OnSuccessLoginWithEmail()
		{
			AnalyticsTracker.SendEvent("RegistrationLoginWithUsername");

			UsernameEntry.Text = UserModel.Instance.Username;
		}

		public void OnFinished()
		{
			AnalyticsTracker.SendEvent("RegistrationFinishedEnterUserName");
		}
	}
}

/*
 * Shows a locked chart placeholder with a formatted message and an image, and opens the payment
 * conversion popup, favoring a trial offer, when tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Components.Stats
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LockedChartView : ContentView
	{
		/// <summary>
		/// Passed to the popup on each tap; if it is never assigned, its default value is passed.
		/// </summary>
		public GoPremiumReason Reason;
		public LockedChartView ()
		{
			InitializeComponent ();
		}

		public void SetFormattedString(string message)
		{
			MessageLabel.FormattedText = LabelUtils.GetFormattedString(message, MessageLabel);
		}

		public void SetImage(string source)
		{
			Image.Source = source;
		}

		async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            await PaymentConversionPopup.ShowWithTrialPriority(Reason);
        }
	}
}

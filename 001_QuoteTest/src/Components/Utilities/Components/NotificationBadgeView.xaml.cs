/*
 * Shows a badge for a notification source looked up by type. Setting BadgeType moves the OnUpdated
 * subscription to the new source and refreshes the view. The view hides itself when the data type
 * is None; otherwise it shows the amount as text, left blank when the amount is zero.
 */
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.NotificationBadges;
using System;
using System.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuoteTest.Components.Utilities.Components
{
	public partial class NotificationBadgeView : ContentView
	{
		private NotificationBadgeBase notification;

		public NotificationBadgeView ()
		{
			InitializeComponent ();
		}

		~NotificationBadgeView()
		{
			Unsubscribe();
		}

		public NotificationBadgeType BadgeType
		{
			get {
				if (notification == null)
					return NotificationBadgeType.None;

				return notification.BadgeType;
				}
			set {
				// Detach from the old source before replacing it, so its updates stop refreshing
				// this view.
				Unsubscribe();

				notification = NotificationBadges.GetBadge(value);

				Subscribe();
				
				UpdateView();
			}
		}

		/// <summary>
		/// Called when user sees notification badge
		/// </summary>
		public void OnSeen()
		{
			notification?.OnSeen();
		}
		
		private void UpdateView()
		{
			// Without a source, the current visibility and text are left unchanged.
			if (notification == null)
				return;

			var data = notification.GetData();

			if (data.DataType == NotificationDataType.None)
			{
				IsVisible = false;
				return;
			}

			IsVisible = true;
			BadgeView.NumberText = data.Amount != 0 ? data.Amount.ToString() : "";
		}

		protected virtual void OnUpdated(object sender, EventArgs eventArgs)
		{
			UpdateView();
		}

		void Subscribe()
		{
			if (notification != null)
			{
				notification.OnUpdated += OnUpdated;
			}
		}

		void Unsubscribe()
		{
			if (notification != null)
			{
				notification.OnUpdated -= OnUpdated;
			}
		}
	}
}

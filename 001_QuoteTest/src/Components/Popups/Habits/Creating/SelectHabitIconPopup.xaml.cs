/*
 * Shows a modal popup listing the habit icons from the shared app settings, passes the tapped
 * icon's string to the caller's callback, then closes. Children are laid out at one design width
 * and then scaled to fit.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating
{
	public partial class SelectHabitIconPopup : RPopup
	{
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var scale = ViewUtility.CalculateScaleForWidth(width);

			// Dividing the height by the scale means the laid-out content fills the real height
			// again once the scale is applied.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
			MainHolder.Scale = scale;
		}
		
		public SelectHabitIconPopup(Action<string> callback)
		{
			InitializeComponent();
			onIconSelected = callback;
			IconList.ItemsSource = AppMechanics.Instance.habitSettings.habitIcons;
		}
		
		private Action<string> onIconSelected;
		public static Task Show(Action<string> callback) => PopupManager.PushModalAsync(new SelectHabitIconPopup(callback), true);

		private void SelectIconRenderer_OnTapped(object sender, string e)
		{
			// Empty selections are ignored and the popup stays open.
			if (string.IsNullOrEmpty(e))
				return;
			
			onIconSelected?.Invoke(e);
			Close(true);
		}
	}
}

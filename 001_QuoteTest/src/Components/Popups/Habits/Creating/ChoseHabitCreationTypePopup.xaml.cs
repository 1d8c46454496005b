/*
 * Shows the example habits from the app's habit settings and lets the user either start a custom
 * habit or pick an example, and both paths open CreateCustomHabitPopup. When the popup was opened
 * with a principle, that principle is attached to the habit being created. Taps on category rows
 * keep only the latest expanded row tracked in selected. Layout is scaled from a fixed design
 * width.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Habits.Creating.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuoteTest.Components.Popups.Habits.Creating
{
	public partial class ChoseHabitCreationTypePopup : RPopup
	{
		PrincipleWrapper predefinedPrinciple;
		/// <summary>
		/// The row expanded most recently; it is collapsed when a different row expands.
		/// </summary>
		HabitCategoryRenderer selected;

		public ChoseHabitCreationTypePopup( PrincipleWrapper principleWrapper = null)
		{
			InitializeComponent();
			predefinedPrinciple = principleWrapper;
			HabitList.ItemsSource = AppMechanics.Instance.habitSettings.examples;
		}
	
		public override bool CloseOnBackButtonPressed()
		{
			// The back button closes the popup only while the title shows its back button.
			return PopupPageTitle.BackButtonVisible;
		}

		public static Task Show(PrincipleWrapper  principleWrapper = null)
		{
			return PopupManager.PushModalAsync(new ChoseHabitCreationTypePopup(principleWrapper), true);
		}


		async void CreateCustomHabitClicked(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(sender as View);

			if (predefinedPrinciple != null)
			{
				await CreateCustomHabitPopup.Show(new HabitWrapper(){MyPrinciple = predefinedPrinciple});
			}
			else
			{
				await CreateCustomHabitPopup.Show();
			}
		}

		async void HabitCategoryRenderer_Tapped(object sender, EventArgs e)
		{
			var view = sender as HabitCategoryRenderer;
			if (view != null)
			{
				if (view.IsExpanded)
				{
					if(selected != null)
						selected.IsExpanded = false;
					
					selected = view;

					await Task.Delay(300);
					HabitList.ScrollTo(view.BindingContext, -1, ScrollToPosition.MakeVisible, true);
				}
				else
				{
					// A tap that leaves the row collapsed clears the tracked row.
					selected = null;
				}
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var scale = ViewUtility.CalculateScaleForWidth(width);

			if (Device.RuntimePlatform == Device.iOS)
			{
				Thickness safeAreaInset = On<iOS>().SafeAreaInsets();
				// On iOS, the bottom safe-area inset is removed from the height before scaling.
				height -= safeAreaInset.Bottom;
			}

			// Children are laid out at the design width and a height of height / scale, and then
			// MainHolder is scaled back up: with scale 2 and height 800, the layout uses 400
			// units, which are drawn at 800.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

			MainHolder.Scale = scale;
		}

		async void HabitCategoryRenderer_OnSelectedHabit(object sender, HabitWrapper e)
		{
			if(e == null)
				return;
			
			if (predefinedPrinciple != null)
			{
				// The predefined principle replaces whatever principle the chosen example carried.
				e.MyPrinciple = predefinedPrinciple;
			}
			
			await CreateCustomHabitPopup.Show(e);
		}
	}
}

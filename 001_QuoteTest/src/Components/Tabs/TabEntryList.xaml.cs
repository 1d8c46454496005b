/*
 * Builds a row of equal-width tabs from a list of strings, keeps exactly one of them selected and
 * reports each change of selection. Assigning DataProvider unhooks and removes any existing tabs,
 * then creates one TabEntry per string, each in its own grid column, and selects the first. A
 * click on a tab deselects the previous tab, selects the clicked one, logs a tap for analytics and
 * passes the tab's text to OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities.Analytics;

using static QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking;

namespace QuoteTest.Components.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabEntryList : ContentView
	{
		public Action<string> OnSelectionChanged;

		TabEntry selectedItem;
		private List<TabEntry> items;
		private List<string> dataProvider;

		public string Selected => selectedItem?.Text;

		public List<string> DataProvider
		{
			get { return dataProvider; }
			set
			{
				// Handlers are detached before the tabs are cleared, so discarded tabs can no
				// longer call back into this control.
				if (items != null)
				{
					foreach (var item in items)
					{
						item.ItemClicked -= OnItemClicked;
					}

					LstTabs.Children.Clear();
					LstTabs.ColumnDefinitions.Clear();

					items = null;
					selectedItem = null;
				}

				// A null or empty list leaves the control with no tabs and Selected returning
				// null.
				if (value != null && value.Count > 0)
				{
					items = new List<TabEntry>();

					for (int i = 0; i < value.Count; i++)
					{
						// Every column has star weight 1, so with three tabs each one takes a
						// third of the width.
						LstTabs.ColumnDefinitions.Add(new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) }); 
						var tab = value[i];
						var entry = new TabEntry(){ Text = tab };
						entry.ItemClicked += OnItemClicked;

						LstTabs.Children.Add(entry, i, 0);
						items.Add(entry);
					}

					// Because selectedItem was reset above, every non-empty assignment selects the
					// first tab and fires tracking and OnSelectionChanged.
					OnItemClicked(items[0], null);
				}
			}
		}
		
		public InteractiveElement TrackingElementType { get; set; } = InteractiveElement.ChangedTabInLibrary;

		public TabEntryList()
		{
			InitializeComponent();
		}

		private void OnItemClicked(object obj, EventArgs e)
		{
			var entry = (TabEntry) obj;

			// Clicking the tab that is already selected returns here, without tracking or a
			// callback.
			if(ReferenceEquals(selectedItem, entry)) return;

			selectedItem?.Deselect();

			entry.Select();
			selectedItem = entry;
			
			TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, TrackingElementType);
			
			OnSelectionChanged?.Invoke(selectedItem.Text);
		}
	}
}

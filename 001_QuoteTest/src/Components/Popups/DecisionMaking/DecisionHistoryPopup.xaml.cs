/*
 * Shows a modal popup listing past decision-making entries. The constructor starts a loading
 * animation and creates a TaskLoaderNotifier around InitializeAsync, which fetches the history
 * from the shared model and fills the list. OnClickedEntry opens DecisionEntryPopup for the entry
 * passed in, and the animation stops when the page disappears.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Presentation.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.DecisionMaking
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DecisionHistoryPopup : PopupPage
	{
		public DecisionHistoryPopup ()
		{
			InitializeComponent ();
			StartLoadingAnimation ();
			LoaderTask = new TaskLoaderNotifier<IList<DecisionMakingEntry>> (InitializeAsync, false);
			// Binding the content to the page itself lets the XAML reach LoaderTask.
			Content.BindingContext = this;
			TaskLoaderView.TaskLoaderNotifier = LoaderTask;
		}

		public TaskLoaderNotifier<IList<DecisionMakingEntry>> LoaderTask { get; private set; }

		public static Task Show ()
		{
			return PopupManager.PushModalAsync (new DecisionHistoryPopup (), true);
		}

		#region ===INITIALIZE TASKS===
		async Task<IList<DecisionMakingEntry>> InitializeAsync ()
		{
			IList<DecisionMakingEntry>
					list = await DecisionMakingModel.Instance.FetchHistory ();

			// The list is assigned here as well as being returned to the loader.
			PrincipleList.ItemsSource = list;

			return list;
		}
		#endregion

//		PRIVATE
		#region ===ANIMATION METHODS===
		void StartLoadingAnimation ()
		{
			LoadingAnimation.StartLoadingAnimation ();
		}
		
		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
            // Stops the animation started in the constructor.
            EndLoadingAnimation ();
        }

        void EndLoadingAnimation ()
        {
            LoadingAnimation.EndLoadingAnimation ();
        }
		#endregion

//		EVENT/DELEGATES
		public async void OnClickedEntry (object sender, DecisionMakingEntry entry)
		{
			await DecisionEntryPopup.Show (entry, true);
		}

		protected override void LayoutChildren (
			double x,
			double y,
			double width,
			double height)
		{
			// Lays out at the design width, then scales to fit; with scale 0.5 and height 800 the
			// layout height is 1600, so the scaled content still fills the screen.
			double scale = ViewUtility.CalculateScaleForWidth (width);
			// Scale the page based on the current screen width
			base.LayoutChildren (
				x,
				y,
				ViewUtility.MadeForWidth,
				height / scale);

			MainHolder.Scale = scale;
		}
	}
}

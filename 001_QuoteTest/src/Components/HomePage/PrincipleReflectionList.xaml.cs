/*
 * Shows every principle sorted by reflection time and rebuilds the list whenever the shared
 * PrinciplesModel singleton reports a list deletion, a skipped reflection, a deleted or added
 * principle, or a reflection. The constructor loads the list and subscribes. OnParentSet then
 * detaches the handlers and reattaches them only while the view has a parent, so the model keeps
 * its handlers only while the view is in the tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.HomePage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrincipleReflectionList : ContentView
	{
		public PrincipleReflectionList()
		{
			InitializeComponent();

			Initialize();
			Subscribe();
		}

		/// <summary>
		/// Handlers are detached from the singleton model when the view leaves its parent, and
		/// again here in case they are still attached.
		/// </summary>
		~PrincipleReflectionList()
		{
			Unsubscribe();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// Unsubscribing before any resubscribe keeps a re-parented view from having each
			// handler attached twice, which would rebuild the list twice per event.
			Unsubscribe();
			if (Parent != null)
			{
				Subscribe();
				// Reload on attach, because model changes made while the view was detached were
				// not observed.
				UpdateList();
			}
		}

		private void Subscribe()
		{
			PrinciplesModel.Instance.OnDeletedList += OnListDeleted;
			PrinciplesModel.Instance.OnReflectSkip += OnPrincipleUpdated;
			PrinciplesModel.Instance.OnPrincipleDeleted += OnPrincipleUpdated;
			PrinciplesModel.Instance.PrincipleAdded += OnPrincipleUpdated;
			PrinciplesModel.Instance.PrincipleReflected += OnPrincipleReflected;
		}

		private void Unsubscribe()
		{
			PrinciplesModel.Instance.OnDeletedList -= OnListDeleted;
			PrinciplesModel.Instance.OnReflectSkip -= OnPrincipleUpdated;
			PrinciplesModel.Instance.OnPrincipleDeleted -= OnPrincipleUpdated;
			PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleUpdated;
			PrinciplesModel.Instance.PrincipleReflected -= OnPrincipleReflected;
		}

		private void OnPrincipleReflected()
		{
			UpdateList();
		}
		
		private void OnPrincipleUpdated(PrincipleWrapper principleWrapper)
		{
			UpdateList();
		}

		private void OnListDeleted(PrincipleListWrapper principleListWrapper)
		{
			UpdateList();
		}

		private void Initialize()
		{
			UpdateList();
		}


		private void UpdateList()
		{
			// Each event replaces the whole source with a freshly sorted collection instead of
			// patching single items, so the shown order always follows the current reflection
			// times.
			var allPrinciples = ReflectUtil.GetAllPrinciplesSortedByReflectionTime();
			PrinciplesList.ItemsSource = allPrinciples;
			PrinciplesList.RefreshRenderers();
		}
	}
}

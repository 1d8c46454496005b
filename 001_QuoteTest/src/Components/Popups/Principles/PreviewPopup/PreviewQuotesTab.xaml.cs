/*
 * Shows the quotes attached to a principle inside a preview popup. When a PreviewBindingContext
 * arrives, the view stores its principle and current reflection, starts a loading animation and
 * gives a non-cancellable loader to TaskLoaderView. The loader's InitializeAsync fills the list,
 * stops the animation and, when a reflection is set, scrolls to it later. Each quote's "more"
 * button opens a QuoteMenu, whose result either refreshes that quote or detaches it from the
 * principle.
 */
using Newtonsoft.Json;
using QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Sharpnado.Presentation.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PreviewQuotesTab : ContentView
	{
		private PrincipleWrapper principleWrapper = null;
		private PrincipleReflectionWrapper principleReflectionWrapper = null;

		public PreviewQuotesTab()
		{
			InitializeComponent();
		}

		private TaskLoaderNotifier<IList<AttachedQuoteReflection>> LoaderTask { get; set; }

		void QuoteComponent_BindingContextChanged(object sender, EventArgs e)
		{
			AttachedQuoteRenderer component = sender as AttachedQuoteRenderer;
			if(component != null)
				component.Parent = LstQuotes;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Any other binding context type leaves the stored wrappers and the loader unchanged.
			PreviewBindingContext context = BindingContext as PreviewBindingContext;
			if(context != null)
			{
				principleWrapper = context.PrincipleWrapper;
				principleReflectionWrapper = context.CurrentReflection;

				//Start Animation
				StartLoadingAnimation();

				this.LoaderTask = new TaskLoaderNotifier<IList<AttachedQuoteReflection>>(InitializeAsync, taskCanBeCancelled: false);

				// Bindings inside the XAML content then resolve against this view's properties,
				// such as LoaderTask, rather than against the PreviewBindingContext.
				this.Content.BindingContext = this;
				TaskLoaderView.TaskLoaderNotifier = this.LoaderTask;
			}
		}

		private async void OnQuoteBtnMoreClicked(object sender, EventArgs e)
		{
			AttachedQuoteRenderer quoteComponent = sender as AttachedQuoteRenderer;
			if(quoteComponent != null)
			{
				AttachedQuoteReflection attachedQuoteReflection = quoteComponent.BindingContext as AttachedQuoteReflection;
				if(attachedQuoteReflection != null)
				{
					// The lambda captures quoteComponent, so the menu's result is applied to the
					// renderer that was tapped.
					await PopupManager.PushModalAsync(new QuoteMenu(attachedQuoteReflection.Quote, null, performedAction => { OnQuoteMenuAction(performedAction, quoteComponent); }, principleWrapper), true);
				}
			}
		}

		void OnQuoteMenuAction(QuoteMenu.PerformedAction performedAction, AttachedQuoteRenderer quoteComponent)
		{
			if(quoteComponent == null)
				return;

			// Likes, dislikes and edits only refresh the renderer in place, while a detach removes
			// the reflection through PrinciplesModel.
			if(performedAction == QuoteMenu.PerformedAction.LikedOrDisliked ||
			   performedAction == QuoteMenu.PerformedAction.Edited)
			   quoteComponent.Refresh();

			if(performedAction == QuoteMenu.PerformedAction.DeattachedQuote)
			{
				AttachedQuoteReflection attachedQuoteReflection = quoteComponent.BindingContext as AttachedQuoteReflection;
				if(attachedQuoteReflection != null)
					PrinciplesModel.Instance.RemoveQuoteFromPrinciple(principleWrapper, attachedQuoteReflection);
			}
		}

		/// <summary>
		/// Nothing is awaited, so this runs synchronously and returns the same list it sets as
		/// ItemsSource. principleWrapper is already set because the loader is only created after
		/// the context is read.
		/// </summary>
		private async Task<IList<AttachedQuoteReflection>> InitializeAsync()
		{
			LstQuotes.ItemsSource = principleWrapper.AttachedQuotes;

			EndLoadingAnimation();

			if(principleReflectionWrapper != null)
			{
				// The scroll is deferred onto the main thread with a delay argument of 600.
				TaskUtil.InvokeOnMainThread(delegate {
					LstQuotes.ScrollTo(principleReflectionWrapper);
				}, 600);
			}

			return principleWrapper.AttachedQuotes;
		}

		void StartLoadingAnimation()
		{
			LoadingAnimation.StartLoadingAnimation();
		}

		void EndLoadingAnimation()
		{
			LoadingAnimation.EndLoadingAnimation();
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// Children are laid out at MadeForWidth with the height divided by factor, then
			// TaskLoaderView is scaled by factor. For example, a factor of 2 lays out at half the
			// height and scales it back to full size.
			double factor = ViewUtility.CalculateScaleForWidth(width);

			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / factor);

			TaskLoaderView.ScaleX = factor;
			TaskLoaderView.ScaleY = factor;
		}
	}
}

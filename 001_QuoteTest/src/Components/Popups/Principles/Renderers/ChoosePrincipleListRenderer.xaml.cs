/*
 * Shows one principle list's title taken from its binding context, and on tap plays a click
 * animation and raises OnClicked with that context.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.Renderers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChoosePrincipleListRenderer : ContentView
	{
		public event EventHandler<PrincipleListWrapper> OnClicked;
		
		public ChoosePrincipleListRenderer ()
		{
			InitializeComponent ();
		}

		public bool VisibleSeparator
		{
			get => Separator.IsVisible;
			set => Separator.IsVisible = value;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Any other binding context leaves the previous title text in place.
			if (BindingContext is PrincipleListWrapper context)
				ListTitle.Text = context.Title;
		}

		private void OnTapped(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(this);
			// Handlers receive null when the binding context is not a PrincipleListWrapper.
			OnClicked?.Invoke(this, BindingContext as PrincipleListWrapper);
		}
	}
}

/*
 * Renders a tile for a principle list showing its title, principle count and image. The tile
 * refreshes whenever the bound wrapper changes, the view gains a parent, or the shared principles
 * model reports an added principle. The model subscription is dropped and re-added on each parent
 * change so the handler is not attached twice. A tap plays a click animation and then raises
 * Clicked with the current wrapper.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Library.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LibraryPrincipleListRenderer : ContentView
    {
        public event EventHandler<PrincipleListWrapper> Clicked;

        private PrincipleListWrapper principleListWrapper;

        public PrincipleListWrapper PrincipleListWrapper
        {
            get { return principleListWrapper; }
            set
            {
                principleListWrapper = value;
                UpdateView();
            }
        }

        public LibraryPrincipleListRenderer()
        {
            InitializeComponent();

            PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;
        }

        ~LibraryPrincipleListRenderer()
        {
            PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleAdded;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Unsubscribing first keeps a single handler even though the constructor already
            // subscribed; while there is no parent, the view stays unsubscribed.
            PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleAdded;
            if (Parent != null)
            {
                PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;
                UpdateView();
            }
        }

        private void OnPrincipleAdded(PrincipleWrapper obj)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            if (principleListWrapper == null)
                return;

            ListName.Text = principleListWrapper.Title;
            // For example, a list holding 3 principles shows "3 Principles", and 1 gives "1
            // Principles".
            PrinciplesCountLabel.Text = $"{principleListWrapper.Principles.Count} Principles";

            ListImage.Source = principleListWrapper.ImageSource;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context of another type yields null, which UpdateView ignores, so the
            // labels keep their last text.
            PrincipleListWrapper = BindingContext as PrincipleListWrapper;
        }
        private void OnViewTapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);
            Clicked?.Invoke(this, principleListWrapper);
        }
    }
}

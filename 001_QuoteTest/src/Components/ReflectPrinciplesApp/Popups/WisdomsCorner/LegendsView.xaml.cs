/*
 * Shows the fetched principle list with a loading animation that starts when the view is built and
 * stops once the fetch returns. The constructor wraps InitializeAsync in a TaskLoaderNotifier and
 * hands it to TaskLoaderView. InitializeAsync fills PrincipleList directly and also returns the
 * list to the notifier.
 */
using QuoteTest.Components.Popups.Animations;
using QuoteTest.Components.Popups.HallOfFame.Renderers;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;

using Sharpnado.Presentation.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegendsView : ContentView
    {
        private TaskLoaderNotifier<List<PrincipleListWrapper>> LoaderTask { get; set; }
        public LegendsView()
        {
            // Must run first, because the following lines use the XAML-named elements
            // LoadingAnimation, Content and TaskLoaderView.
            InitializeComponent();
            StartLoadingAnimation();
            LoaderTask = new TaskLoaderNotifier<List<PrincipleListWrapper>>(InitializeAsync, false);
            // Content's bindings then resolve against this view itself.
            Content.BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
        }
        /// <summary>
        /// A sender that is not a View is ignored.
        /// </summary>
        void HallOfFameRenderer_BindingContextChanged(object sender, EventArgs e)
        {
            // Ensure that the view is in the view element.
            if (sender is View view)
            {
                view.Parent = PrincipleList;
            }
        }
        private void StartLoadingAnimation()
        {
            LoadingAnimation.StartLoadingAnimation();
        }
        private void EndLoadingAnimation()
        {
            LoadingAnimation.EndLoadingAnimation();
        }
        private async Task<List<PrincipleListWrapper>> InitializeAsync()
        {
            var result = await HallOfFameModel.Instance.Fetch();
            // The list is assigned here as well as returned, so PrincipleList shows it without
            // binding to the notifier's result.
            PrincipleList.ItemsSource = result;
            // If Fetch throws, this line is skipped and the animation keeps running.
            EndLoadingAnimation();
            return result;
        }
    }
}

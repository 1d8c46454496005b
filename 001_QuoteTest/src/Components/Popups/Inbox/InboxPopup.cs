/*
 * Shows inbox messages in a modal popup. Show pushes a new instance, whose constructor starts a
 * loading animation and gives InitializeAsync to a task loader attached to the popup's loader
 * view. InitializeAsync fetches messages from the shared inbox model and fills the list. Closing
 * records the inbox as viewed, and disappearing stops the animation.
 */
using Newtonsoft.Json;
using QuoteTest.Components.Popups.Animations;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.InboxDefinition;
using QuoteTest.Scripts.Models;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Presentation.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Inbox
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPopup : RPopup
    {
        public TaskLoaderNotifier<List<InboxMsg>> LoaderTask { get; private set; }

        public InboxPopup()
        {
            InitializeComponent();

            StartLoadingAnimation();

            // InitializeAsync is only handed over as a delegate here, so the constructor itself
            // never awaits the fetch.
            LoaderTask = new TaskLoaderNotifier<List<InboxMsg>>(InitializeAsync, false);


            // Binding the content to the popup lets its XAML reach LoaderTask and other members of
            // this class.
            this.Content.BindingContext = this;

            this.TaskLoaderView.TaskLoaderNotifier = this.LoaderTask;
        }

        private void StartLoadingAnimation()
        {
            LoadingAnimation.StartLoadingAnimation();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            LoadingAnimation.EndLoadingAnimation();
        }

        public override void OnClose()
        {
            base.OnClose();
            InboxModel.Instance.UpdateLastTimeViewedInbox();
        }

        public static Task Show()
        {
            return PopupManager.PushModalAsync(new InboxPopup(), true);
        }

        public async Task<List<InboxMsg>> InitializeAsync()
        {
            var items = await InboxModel.Instance.Fetch();
           
            // The list is filled directly, and the same list is returned as the notifier's result.
            this.InboxList.ItemsSource = items;

            return items;
        }
    }
}

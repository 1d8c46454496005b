/*
 * Header for popup pages that passes its settings straight through to child controls: close-button
 * and right-icon visibility, the icon glyph, and the title's text and width. A tap on the right
 * icon is raised again as OnRightIconClicked, with this header as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Elements
{

    public partial class PopupPageTitle : ContentView
    {
        public event EventHandler OnRightIconClicked;

        public bool BackButtonVisible
        {
            get => this.CloseButton.IsVisible;
            set => this.CloseButton.IsVisible = value;
        }

        public bool RightIconVisible
        {
            get => this.RightIcon.IsVisible;
            set
            {
                this.RightIcon.IsVisible = value;
                // Input transparency follows visibility, so the icon takes touches only while it
                // is shown.
                this.RightIcon.InputTransparent = !value;
            }
        }

        public string RightIconGlyph
        {
            get => this.RightIcon.Glyph;
            set => this.RightIcon.Glyph = value;
        }

        public string TitleText
        {
            get => this.Title.PageTitleText;
            set => this.Title.PageTitleText = value;
        }

        public double TitleWidthRequest
        {
            get => this.Title.PageTitleWidthRequest;
            set => this.Title.PageTitleWidthRequest = value;
        }

        public PopupPageTitle()
        {
            InitializeComponent();
        }

        private void RightIcon_OnTapped(object sender, EventArgs e)
        {
            this.OnRightIconClicked?.Invoke(this, e);
        }
    }
}

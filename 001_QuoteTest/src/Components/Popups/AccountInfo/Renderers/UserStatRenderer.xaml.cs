/*
 * A tappable stat row that passes its title, score and separator visibility straight to named XAML
 * controls, and shows a tooltip above itself on tap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.AccountInfo.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStatRenderer : ContentView
    {

        public UserStatRenderer()
        {
            // Must run first, because the Title, Score and SeparatorVisible accessors read
            // controls it creates.
            InitializeComponent();
        }

        /// <summary>
        /// Has no backing control; null or empty text makes taps do nothing.
        /// </summary>
        public string TooltipText { get; set; }

        public string Title
        {
            get => TitleLabel.Text;
            set => TitleLabel.Text = value;
        }

        public bool SeparatorVisible
        {
            get => Separator.IsVisible;
            set => Separator.IsVisible = value;
        }

        public string Score
        {
            get => ScoreLabel.Text;
            set => ScoreLabel.Text = value;
        }

        async void OnTapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(TooltipText))
            {

                // Passes this view with TooltipPosition.Top to place the tooltip above the row.
                await Tutorial.TooltipPopup.ShowTooltip(
                    TooltipText,
                    null,
                    this,
                    Tutorial.TooltipPosition.Top);
            }
        }
    }
}

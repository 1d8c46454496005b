/*
 * Displays one tab header whose label text can be bound, and forwards taps to a single assigned
 * handler. Select and Deselect switch the bold label and bottom line on or off.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabEntry : ContentView
    {
        /// <summary>
        /// A public delegate field rather than an event, so assigning with = replaces any earlier
        /// handler.
        /// </summary>
        public Action<object, EventArgs> ItemClicked;

        #region Text

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(TabEntry),
            defaultValue: "Author",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TextPropertyChanged);

        /// <summary>
        /// Reads and writes the label directly rather than through GetValue/SetValue, so setting it
        /// in code does not change TextProperty's stored value.
        /// </summary>
        public string Text
        {
            get { return LblText.Text; }
            set { LblText.Text = value; }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TabEntry)bindable;
            var value = (string)newValue;

            control.Text = value;
        }

        #endregion

        public TabEntry()
        {
            InitializeComponent();
        }

        void ItemSelected(object sender, System.EventArgs e)
        {
            // Sender and arguments pass through unchanged, and nothing happens if no handler is
            // assigned.
            ItemClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Only this tab changes, so the caller must deselect the other tabs itself.
        /// </summary>
        public void Select()
        {
            LblText.FontAttributes = FontAttributes.Bold;
            BottomLine.IsVisible = true;
        }
        public void Deselect()
        {
            LblText.FontAttributes = FontAttributes.None;
            BottomLine.IsVisible = false;
        }
    }
}

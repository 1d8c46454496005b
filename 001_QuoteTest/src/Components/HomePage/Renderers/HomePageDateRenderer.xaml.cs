/*
 * A Xamarin.Forms view that shows one bound DateTime as a two-letter weekday code and a day
 * number, and highlights itself when that date equals the parent list's selected item.
 * Binding-context changes and explicit Refresh calls both go through UpdateView, which sets the
 * labels and then calls Select or Deselect. Tapping writes this view's date into the parent list's
 * SelectedItem. The parent list is held only weakly.
 */
using QuoteTest.Components.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.HomePage.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageDateRenderer : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Held through a WeakReference so this view does not keep the list alive; the getter
        /// returns null if the list was never set or has been collected.
        /// </summary>
        public SelectableItemsView ParentList
        {
            get
            {
                SelectableItemsView list = null;
                _parentList?.TryGetTarget(out list);

                return list;
            }

            set => _parentList = new WeakReference<SelectableItemsView>(value);
        }

        #region Private Members

        private const string MondayString = "MO";
        private const string TuesdayString = "TU";
        private const string WednesdayString = "WE";
        private const string ThurdsdayString = "TH";
        private const string FridayString = "FR";
        private const string SaturdayString = "SA";
        private const string SundayString = "SU";

        private WeakReference<SelectableItemsView> _parentList;

        #endregion

        #region Constructor

        public HomePageDateRenderer()
        {
            InitializeComponent();
        }
        #endregion

        #region Events

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Re-evaluates the labels and the highlight each time a new date is bound.
            Refresh();
        }
        #endregion

        #region Public Methods

        private void UpdateView(DateTime dateTime)
        {
            DayName.Text = GetDayOfTheWeekString(dateTime.DayOfWeek);
            DayNumber.Text = dateTime.Day.ToString();

            // SelectedItem is an object, so this matches only a DateTime with the same date and
            // time value; midnight and noon of the same day do not match.
            if (ParentList != null &&
                dateTime.Equals(ParentList.SelectedItem))
            {
                Select();
            }
            else
            {
                Deselect();
            }
        }

        private string GetDayOfTheWeekString(DayOfWeek dayOfWeek)
        {
            switch(dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return MondayString;
                case DayOfWeek.Tuesday:
                    return TuesdayString;
                case DayOfWeek.Wednesday:
                    return WednesdayString;
                case DayOfWeek.Thursday:
                    return ThurdsdayString;
                case DayOfWeek.Friday:
                    return FridayString;
                case DayOfWeek.Saturday:
                    return SaturdayString;
                case DayOfWeek.Sunday:
                    return SundayString;
                default:
                    // No named DayOfWeek value reaches this branch; only an out-of-range cast
                    // value does.
                    return "UN";
            }
        }

        public void Select()
        {
            // Dynamic resources let these colors follow later changes to the named resources.
            Holder.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
            DayName.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
            DayNumber.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
            SeparatorLine.SetDynamicResource(BackgroundColorProperty, "DefaultBackgroundColor");
        }

        public void Deselect()
        {
            Holder.SetDynamicResource(BackgroundColorProperty, "TransparentColor");
            DayName.SetDynamicResource(Label.TextColorProperty, "GrayLabelColorHomePage");
            DayNumber.SetDynamicResource(Label.TextColorProperty, "GrayLabelColorHomePage");
            SeparatorLine.SetDynamicResource(BackgroundColorProperty, "GrayLabelColorHomePage");
        }

        public void Refresh()
        {
            // A null or non-DateTime binding context leaves the view unchanged.
            if (BindingContext is DateTime dateTime)
                UpdateView(dateTime);
        }
        #endregion

        #region Event Handlers

        private void OnTapped(object sender, EventArgs e)
        {
            if (ParentList == null)
                return;

            // Nothing here restyles this view; its highlight changes only when Refresh, Select or
            // Deselect is called.
            ParentList.SelectedItem = BindingContext;
        }
        #endregion
    }
}

// Stand-in of the Android host: the design library's bottom navigation views (Android.Support.Design).
using Android.Content;
using Android.Views;

namespace Android.Support.Design.Widget
{
    public class BottomNavigationView : ViewGroup
    {
        public BottomNavigationView(Context context)
            : base(context)
        {
        }

        public IOnNavigationItemSelectedListener SelectedListener { get; private set; }

        public IOnNavigationItemReselectedListener ReselectedListener { get; private set; }

        public void SetOnNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => SelectedListener = listener;

        public void SetOnNavigationItemReselectedListener(IOnNavigationItemReselectedListener listener) => ReselectedListener = listener;

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }

        public interface IOnNavigationItemReselectedListener
        {
            void OnNavigationItemReselected(IMenuItem item);
        }
    }

    public enum LabelVisibilityMode
    {
        LabelVisibilityAuto = -1,
        LabelVisibilitySelected = 0,
        LabelVisibilityLabeled = 1,
        LabelVisibilityUnlabeled = 2,
    }
}

namespace Android.Support.Design.Internal
{
    public class BottomNavigationMenuView : ViewGroup
    {
        public BottomNavigationMenuView(Context context)
            : base(context)
        {
        }

        public Widget.LabelVisibilityMode LabelVisibilityMode { get; set; }

        /// <summary>
        /// Does nothing in this stub, whereas the support library's UpdateMenuView refreshes the
        /// item views from the menu's current state.
        /// </summary>
        public void UpdateMenuView()
        {
        }
    }

    public class BottomNavigationItemView : View
    {
        public BottomNavigationItemView(Context context)
            : base(context)
        {
        }

        public IMenuItem ItemData { get; set; }

        public bool Shifting { get; private set; }

        public bool Checked { get; private set; }

        public void SetShifting(bool shifting) => Shifting = shifting;

        public void SetChecked(bool isChecked) => Checked = isChecked;
    }
}

/*
 * Renders a Xamarin.Forms TabbedPage on Android with a customised bottom navigation bar. When the
 * element changes, it searches the native view tree for the bar. It forces item labels to show,
 * turns off shifting, and registers itself as the selection and reselection listener. Selecting a
 * tab calls OnSelected on the new RNavigationPage only when it differs from the last selected
 * page. Reselecting calls OnDoubleTap. Both paths notify PopupManager. Each layout pass stores the
 * bar's height in density-independent units in PopupManager.TabHeight.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using QuoteTest.Components.Navigation;
using QuoteTest.Components.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace QuoteTest.Droid.Scripts.UI.Components
{
  public class CustomTabbedPageRenderer : TabbedPageRenderer, BottomNavigationView.IOnNavigationItemSelectedListener,
    BottomNavigationView.IOnNavigationItemReselectedListener
  {
    /// <summary>
    /// Holds the new element, or the old one when the renderer is being detached.
    /// </summary>
    private TabbedPage tabbedPage;
    public BottomNavigationView bottomNavigationView;
    /// <summary>
    /// Starts as null, so the first selection of any RNavigationPage counts as a change.
    /// </summary>
    private RNavigationPage prevPage;

    public CustomTabbedPageRenderer(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
    {
      base.OnElementChanged(e);

      if (null != e.NewElement)
      {
        this.tabbedPage = e.NewElement;
      }
      else
      {
        this.tabbedPage = e.OldElement;
      }

      // Before the native views exist, nothing is configured and bottomNavigationView keeps its
      // earlier value.
      if (null != ViewGroup && ViewGroup.ChildCount > 0)
      {
        //Removing Shifting Mode And Add Text To BottomTabBar
        BottomNavigationMenuView bottomNavigationMenuView =
          this.FindChildOfType<BottomNavigationMenuView>(this.ViewGroup);
        if (null != bottomNavigationMenuView)
        {
          // Shows text under every item, not only the selected one.
          bottomNavigationMenuView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;

          for (int i = 0; i < bottomNavigationMenuView.ChildCount; i++)
          {
            BottomNavigationItemView itemView =
              bottomNavigationMenuView.GetChildAt(i) as BottomNavigationItemView;
            if (null != itemView)
            {
              // Turning shifting off stops items from resizing. The item's checked state is then
              // re-applied from its menu data.
              itemView.SetShifting(false);
              itemView.SetChecked(itemView.ItemData.IsChecked);
            }
          }

          if (bottomNavigationMenuView.ChildCount > 0)
          {
            // Rebuilds the menu view so the per-item changes take effect.
            bottomNavigationMenuView.UpdateMenuView();
          }
        }

        this.bottomNavigationView = this.FindChildOfType<BottomNavigationView>(ViewGroup);

        if (null != this.bottomNavigationView)
        {
          // These listeners take the place of the base renderer's handlers, which is why selection
          // calls the base method itself.
          this.bottomNavigationView.SetOnNavigationItemReselectedListener(this);
          this.bottomNavigationView.SetOnNavigationItemSelectedListener(this);
        }
      }
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
      base.OnLayout(changed, l, t, r, b);

      if (null != this.bottomNavigationView)
      {
        DisplayMetrics displayMetrics = Context.Resources.DisplayMetrics;
        // Converts pixels to dp. For example, a height of 168 px at a density of 3.0 gives 56.
        PopupManager.TabHeight =
          (float) Math.Round((double) (this.bottomNavigationView.Height / displayMetrics.Density));
      }
    }

    /// <summary>
    /// Depth-first search that returns the first match in child order. It returns null for a null
    /// or empty group, or when nothing matches.
    /// </summary>
    private T FindChildOfType<T>(ViewGroup viewGroup) where T : Android.Views.View
    {
      if (null == viewGroup || viewGroup.ChildCount == 0)
      {
        return null;
      }

      for (int i = 0; i < viewGroup.ChildCount; i++)
      {
        Android.Views.View child = viewGroup.GetChildAt(i);

        T childType = child as T;

        if (null != childType)
        {
          return childType;
        }

        // Searches a child group fully before moving on to the next sibling.
        if (child is ViewGroup)
        {
          T descendant = this.FindChildOfType<T>(child as ViewGroup);

          if (null != descendant)
          {
            return descendant;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// PopupManager is notified even when the current page is not an RNavigationPage, but only once
    /// tabbedPage is set.
    /// </summary>
    void BottomNavigationView.IOnNavigationItemReselectedListener.OnNavigationItemReselected(IMenuItem item)
    {
      if (null != this.tabbedPage)
      {
        RNavigationPage page = this.tabbedPage.CurrentPage as RNavigationPage;

        if (null != page)
        {
          page.OnDoubleTap();
        }

        PopupManager.OnNavigationClicked();
      }
    }

    //IOnNavigationItemSelectedListener _________________________________________________
    bool BottomNavigationView.IOnNavigationItemSelectedListener.OnNavigationItemSelected(IMenuItem item)
    {
      // The base handler keeps Xamarin.Forms' own tab handling. Its result is ignored, and
      // returning true marks the item as selected.
      base.OnNavigationItemSelected(item);

      if (null != this.tabbedPage)
      {
        RNavigationPage page = this.tabbedPage.CurrentPage as RNavigationPage;

        // The previous page is tracked across calls, and OnSelected runs only when the current
        // page differs from the previous one.
        bool isDifferent = (this.prevPage != page);

        this.prevPage = page;

        // A tab that is not an RNavigationPage sets prevPage to null. So going from tab A to such
        // a tab and back calls OnSelected on A again.
        if (null != page && isDifferent)
        {
          page.OnSelected();
        }

        PopupManager.OnNavigationClicked();
      }

      return true;
    }
  }
}

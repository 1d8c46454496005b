/*
 * Keeps a page title in step with the user model and scales the main content to fit the width; the
 * constructor subscribes to feature-stats updates, and the finalizer or an explicit Unsubscribe
 * call detaches that handler.
 */
using QuoteTest.Components.LifePrinciples;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LifePrinciplesView : ContentView
{
    public LifePrinciplesView()
    {
        InitializeComponent();

        Subscribe();
    }

    ~LifePrinciplesView()
    {
        Unsubscribe();
    }

    void Subscribe()
    {
        UserModel.Instance.FeatureStatsUpdated += FeatureStatsUpdated;
    }

    /// <summary>
    /// Removing a handler that is not attached leaves the event unchanged.
    /// </summary>
    public void Unsubscribe()
    {
        UserModel.Instance.FeatureStatsUpdated -= FeatureStatsUpdated;
    }

    void FeatureStatsUpdated()
    {
        PageTitle.UpdateTitle();
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
        var scale = ViewUtility.CalculateScaleForWidth(width);
        // Children are laid out at the fixed design width with the height divided by scale, so
        // that after MainContent is scaled it fills the real height.
        base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
        MainContent.Scale = scale;
    }
}

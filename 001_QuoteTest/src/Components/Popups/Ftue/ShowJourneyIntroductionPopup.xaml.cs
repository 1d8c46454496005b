using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShowJourneyIntroductionPopup: RPopup
{
    public ShowJourneyIntroductionPopup()
    {
        InitializeComponent();

    }

    /// <summary>
    /// Returns the push task, so callers can await the popup being shown.
    /// </summary>
    public static Task Show()
    {
        return PopupManager.PushModalAsync(new ShowJourneyIntroductionPopup(), true);
    }

    void Button_OnClicked(object sender, System.EventArgs e)
    {
        this.Close(true);
    }
    /// <summary>
    /// Content is laid out at the fixed design width ViewUtility.MadeForWidth and then scaled to
    /// the real width; anchors 0,1 in the XAML keep the scaled grid pinned to the bottom-left edge.
    /// </summary>
    protected override void LayoutChildren(double x, double y, double width, double height)
    {
        //Calculate the scale here.
        double scale = ViewUtility.CalculateScaleForWidth(width);

        //Make sure it is done before calling base.
        base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

        //Scale the main grid after calling base so nothing we do is overridden.
        //Grid is the TOP element of the page.
        MainContent.Scale = scale;
    }
}

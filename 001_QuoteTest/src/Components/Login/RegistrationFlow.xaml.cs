/*
 * Runs a registration walkthrough that is laid out at a fixed design width and scaled to the real
 * width, and raises OnFinished when the step holder finishes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationFlow : ContentView
    {
        public event EventHandler OnFinished;
        /// <summary>
        /// Null until Start assigns the binding context, or whenever that context is not a
        /// FtueData.
        /// </summary>
        public Ftue.FtueData FtueData { get { return ftueStepsHolder.BindingContext as Ftue.FtueData; } }

        public RegistrationFlow()
        {
            InitializeComponent();
            
            foreach(var view in FakeHolder.Children)
            {
                view.WidthRequest = ViewUtility.MadeForWidth;
            }
        }
        
        public void Start()
        {
            // Each Start replaces any earlier data, and Initialize runs only after this.
            ftueStepsHolder.BindingContext = new Ftue.FtueData();
            if (Device.RuntimePlatform == Device.Android)
            {
                FakeHolder.Children.Remove(LastThingStep);
            }
            ftueStepsHolder.Initialize();
        }

        void ftueStepsHolder_OnFinished(object sender, EventArgs e)
        {
            OnFinished?.Invoke(this, e);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double ratio   = ViewUtility.CalculateScaleForWidth(width);
            double imgLoadingHeight = height / ratio;
            
            // With a ratio of 2 and a height of 800, children lay out at design width and 400
            // high, then scaling by 2 fills the real size.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, imgLoadingHeight);

            this.MainHolder.Scale = ratio;
        }
    }
}

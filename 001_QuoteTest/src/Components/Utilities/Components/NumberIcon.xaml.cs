/*
 * Drives a round number badge made of a main circle, an inner circle and a number label. The
 * colour bindable properties and the control's own WidthRequest are copied onto those elements
 * from OnPropertyChanged. The inner circle's size goes through its own change callback instead,
 * which keeps that circle square and round. Font size and text are plain properties that read and
 * write the label directly, so they cannot be bound.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;


namespace QuoteTest.Components.Utilities.Components
{
    public partial class NumberIcon : ContentView
    {
        public double InnerCircleWidthRequest
        {
            get { return (double)GetValue(InnerCircleWidthRequestProperty); }
            set { SetValue(InnerCircleWidthRequestProperty, value); }
        }

        /// <summary>
        /// The 10.0 default does not fire the change callback, so the inner circle keeps its XAML
        /// size until a different value is assigned.
        /// </summary>
        public static readonly BindableProperty InnerCircleWidthRequestProperty =
        BindableProperty.Create
        (
            nameof(InnerCircleWidthRequest),
            typeof(double),
            typeof(NumberIcon),
            10.0,
            BindingMode.TwoWay,
            propertyChanged: OnInnerCircleWidthRequestPropertyChanged
        );

        public NumberIcon()
        {
            InitializeComponent();
        }

        public Color MainCircleColor
        {
            get { return (Color)GetValue(MainCircleColorProperty); }
            set { SetValue(MainCircleColorProperty, value); }
        }

        public static readonly BindableProperty MainCircleColorProperty =
            BindableProperty.Create(nameof(MainCircleColor), typeof(Color), typeof(NumberIcon), null, BindingMode.TwoWay);

        public Color InnerCircleColor
        {
            get { return (Color)GetValue(InnerCircleColorProperty); }
            set { SetValue(InnerCircleColorProperty, value); }
        }

        public static readonly BindableProperty InnerCircleColorProperty =
            BindableProperty.Create(nameof(InnerCircleColor), typeof(Color), typeof(NumberIcon), null, BindingMode.TwoWay);

        public Color NumberColor
        {
            get { return (Color)GetValue(NumberColorProperty); }
            set { SetValue(NumberColorProperty, value); }
        }

        public static readonly BindableProperty NumberColorProperty =
            BindableProperty.Create(nameof(NumberColor), typeof(Color), typeof(NumberIcon), null, BindingMode.TwoWay);

        static void OnInnerCircleWidthRequestPropertyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // The callback is static and shared by every instance, so the sender must be cast; any
            // other type is ignored.
            if (!(bindableObject is NumberIcon numberIcon))
                return;

            var newWidthRequest = (double)newValue;

            numberIcon.InnerCircle.WidthRequest = newWidthRequest;
            numberIcon.InnerCircle.HeightRequest = newWidthRequest;
            // Half the width as the corner radius turns the square into a circle; for example, a
            // width of 10 gives a radius of 5.
            numberIcon.InnerCircle.CornerRadius = (float)newWidthRequest * 0.5f;
        }

        public Thickness BackgroundPadding
        {
            get => InnerCircle.Margin;
            set
            {
            }
        }

        /// <summary>
        /// This is not a bindable property, so the value lives only on the label and raises no
        /// change of its own.
        /// </summary>
        public double NumberFontSize
        {
            get { return NumberLabel.FontSize; }

            set
            {
                NumberLabel.FontSize = value;
            }
        }

        public string NumberText
        {
            get { return NumberLabel.Text; }

            set
            {
                NumberLabel.Text = value;
            }
        }

        /// <summary>
        /// Each listed property change is pushed to its child element; names that are not listed
        /// fall through untouched.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A null or empty name would match no case, so the method returns early.
            if (string.IsNullOrEmpty(propertyName))
                return;

            switch (propertyName)
            {
                case nameof(MainCircleColor):
                    MainCircle.BackgroundColor = MainCircleColor;
                    break;
                // Only the width is forwarded to the main circle; height requests are not copied
                // here.
                case nameof(WidthRequest):
                    MainCircle.WidthRequest = this.WidthRequest;
                    break;
                case nameof(InnerCircleColor):
                    InnerCircle.BackgroundColor = InnerCircleColor;
                    break;
                case nameof(NumberColor):
                    NumberLabel.TextColor = NumberColor;
                    break;
            }
        }
    }

    public class RCollectionView : CollectionView
    {
        public RCollectionView()
        {
        }
    }
}

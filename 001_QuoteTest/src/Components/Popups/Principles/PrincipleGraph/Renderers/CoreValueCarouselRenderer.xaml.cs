/*
 * Shows one carousel page about a master core value, either its description or the other core
 * values in its group. A CoreValueCarouselData binding context names the master value and the page
 * type. Each binding change stores that context and rebuilds the view from the app-wide core value
 * graph data.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValueCarouselRenderer : ContentView
    {
        public CoreValueCarouselRenderer()
        {
            InitializeComponent();
            
        }

        public class CoreValueCarouselData
        {
            public string masterCoreValue;
            public CoreValueCarouselDataType Type;
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context of any other type leaves data null, so UpdateView returns early
            // and the view keeps its previous content.
            data = BindingContext as CoreValueCarouselData;
            UpdateView();
        }

        CoreValueCarouselData data;
        
        void UpdateView()
        {
            if (data == null)
                return;
            
            var masterCoreValueData = AppMechanics.Instance.coreValueGraphData.GetMasterValueData(data.masterCoreValue);
            // An unknown master value also leaves the view unchanged.
            if (masterCoreValueData == null)
                return;
            
            switch (data.Type)
            {
                case CoreValueCarouselDataType.Description:
                    OtherCoreValuesHolder.IsVisible = false;
                    DescriptionLabel.IsVisible = true;
                    DescriptionLabel.Text = masterCoreValueData.description;
                    break;
                case CoreValueCarouselDataType.OtherCoreValues:
                    DescriptionLabel.IsVisible = false;
                    OtherCoreValuesHolder.IsVisible = true;
                    OtherCoreValuesLabel.Text = $"Other Core Values in {masterCoreValueData.masterCoreValue}";
                    // Copies the values so removing the master does not alter the graph data; for
                    // example, [A, B, C] with master B lists [A, C], and Remove drops only the
                    // first match.
                    var valueList = new List<string>(masterCoreValueData.coreValues);
                    valueList.Remove(masterCoreValueData.masterCoreValue);
                    CoreValueList.ItemsSource = valueList;
                    break;
            }
        }

        public enum CoreValueCarouselDataType
        {
            Description,
            OtherCoreValues
        }
    }
}

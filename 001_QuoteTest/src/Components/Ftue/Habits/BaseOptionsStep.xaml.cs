/*
 * Shows one group of tutorial options, chosen by OptionGroupId from the tutorial settings, and
 * advances as soon as one is tapped. Prepare rebuilds the option list with one renderer per option
 * and subscribes to each tap. The tap handler stores the tapped option's data and calls Next.
 * TrackOnEnded adds that option's text to the event parameters, and AfterHide unsubscribes the tap
 * handlers. OptionGroupId must be set before Prepare runs.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using QuoteTest.Components.Ftue.Habits.Renderers;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class BaseOptionsStep : BaseCarouselStep {
    public BaseOptionsStep(){
      InitializeComponent();
    }
    public int OptionGroupId { get; set; }
    /// <summary>
    /// With no next-button view, an option tap is the way this step moves on.
    /// </summary>
    protected override View BtnNextView => null;

    public override void Prepare(object context, int stepIndex){
      base.Prepare(context, stepIndex);
      AddOptions();
    }

    private OneOptionData selectedData;

    void AddOptions() {
      OptionGroupData optionGroupData = AppMechanics.Instance.tutorialSettings.OptionGroups[OptionGroupId];
      TitleText.Text = optionGroupData.Title;
      // Clearing first stops a repeated Prepare from adding a second set of renderers.
      OptionsHolder.Children.Clear();
      foreach (OneOptionData oneOptionData in optionGroupData.Options) {
        OptionRenderer optionRenderer = new OptionRenderer();
        optionRenderer.BindingContext = oneOptionData;
        optionRenderer.OnTapped += OnOptionRendererOnOnTapped;
        OptionsHolder.Children.Add(optionRenderer);
      }
    }

    private void OnOptionRendererOnOnTapped(object sender, EventArgs e) {
      View renderer = sender as View;
      if (renderer != null) {
        selectedData = renderer.BindingContext as OneOptionData;
      }
      // Next runs even when the sender is not a View, leaving the previous selection in place.
      Next();
    }

    public override void TrackOnEnded(Dictionary<string, object> eventParams)
    {
      base.TrackOnEnded(eventParams);
      // When no option was tapped, the SelectedTopic key is left out.
      if (selectedData != null) {
        eventParams.AddOrOverwrite("SelectedTopic", selectedData.Text);
      }
    }

    public override void AfterHide(object bindingContext){
      base.AfterHide(bindingContext);
      foreach (View child in OptionsHolder.Children) {
        OptionRenderer optionRenderer = child as OptionRenderer;
        if (optionRenderer != null) {
          optionRenderer.OnTapped -= OnOptionRendererOnOnTapped;
        }
      }
    }
    protected override void LayoutChildren(double x, double y, double width, double height){
      double scale = ViewUtility.CalculateScaleForWidth(width);
      // Children are laid out at the fixed design width, then MainHolder is scaled to fit the real
      // width.
      base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
      MainHolder.Scale = scale;
    }
  }
}

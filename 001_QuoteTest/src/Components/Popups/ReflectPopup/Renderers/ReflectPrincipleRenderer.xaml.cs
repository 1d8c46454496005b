/*
 * Shows one principle in the reflect popup. It hands its own binding context down to
 * PrincipleComponent and forwards the level-progress, level-text and background-animation calls to
 * that child. A skip goes to the shared PrinciplesModel instance instead.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Principles;

namespace QuoteTest.Components.Popups.ReflectPopup.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReflectPrincipleRenderer : ContentView
    {
        public const int ReflectionState = 1;
        public const int SentimentState = 2;
        public const int AddNotesState = 3;

        public ReflectPrincipleRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // This runs after the base call, so the child gets the new context each time this
            // view's context is replaced.
            PrincipleComponent.BindingContext = BindingContext;
        }

        public void AnimateLevelProgress(double toProgress)
        {
            PrincipleComponent.AnimateLevelProgress(toProgress);
        }

        public void UpdateLevelText()
        {
            PrincipleComponent.UpdateLevelText();
        }

        public void OnSkip()
        {
            // The as-cast gives null when the context is not a PrincipleWrapper, and that value is
            // passed on as it is.
            PrincipleWrapper currentPrinciple = BindingContext as PrincipleWrapper;
            PrinciplesModel.Instance.SkipReflect(currentPrinciple);
        }

        public void StopBackgroundAnimation()
        {
            // Progress is reset to 0 before playback stops, so the background rewinds to its start
            // as it halts.
            PrincipleComponent.AnimatedBackgroundImage.Progress = 0;
            PrincipleComponent.AnimatedBackgroundImage.IsPlaying = false;
        }
    }
}

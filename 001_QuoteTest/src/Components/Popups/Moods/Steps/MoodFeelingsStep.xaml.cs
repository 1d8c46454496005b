/*
 * Shows a selectable list of feelings, taken from the app's mood settings, as one step of a
 * mood-entry carousel. Prepare rebuilds the list and restores selections from the feeling names
 * already stored in a MoodEntryMsg context. BeforeHide writes the names of the selected entries
 * back into that same message, so the two calls round-trip the user's choices.
 */
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Components.Popups.Moods.Steps.Renderers;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods.Steps {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodFeelingsStep : BaseCarouselStep {
        public MoodFeelingsStep() {
            InitializeComponent();

            DelayShowing = 100;

            // Until Prepare runs, the list holds only the first configured feeling, unselected.
            // With no entries, ItemsSource is left as it was.
            if (AppMechanics.Instance.moodsSettings.FeelingsEntries.IsNullOrEmpty() == false) {
                ActivityList.ItemsSource = new List<MoodActivityData>
                {
                    new MoodActivityData()
                    {
                        Info = AppMechanics.Instance.moodsSettings.FeelingsEntries[0]
                    }
                };
            }
            Title.Text = AppMechanics.Instance.moodsSettings.FeelingQuestion;
        }
        private void BtnNext_OnClicked(object sender, System.EventArgs e) {
            Next();
        }

        public override void Prepare(object context, int stepIndex) {
            base.Prepare(context, stepIndex);

            // Fresh data objects are built on every Prepare, so earlier selections survive only
            // through the context message.
            List<MoodActivityData> entries = AppMechanics.Instance.moodsSettings.FeelingsEntries.ConvertAll(f => new MoodActivityData
            {
                Info = f
            });
            MoodEntryMsg entryMsg = context as MoodEntryMsg;
            if (entryMsg != null && entryMsg.feelingsValues.IsNullOrEmpty() == false) {
                foreach (MoodActivityData entry in entries) {
                    // Matching is by Name. For example, feelingsValues ["Calm"] selects the "Calm"
                    // entry and clears every other.
                    entry.IsSelected = entryMsg.feelingsValues.Contains(entry.Info.Name);
                }
            }
            ActivityList.ItemsSource = entries;
        }

        public override void BeforeHide(object bindingContext) {
            base.BeforeHide(bindingContext);
            MoodEntryMsg entryMsg = bindingContext as MoodEntryMsg;
            if (entryMsg != null) {
                IList<MoodActivityData> datas = ActivityList.ItemsSource as IList<MoodActivityData>;

                // The list is replaced rather than appended to, so deselected feelings are
                // dropped. If ItemsSource is not an IList of MoodActivityData, the message keeps
                // an empty list.
                entryMsg.feelingsValues = new List<string>();
                if (datas == null) {
                    return;
                }
                foreach (MoodActivityData entry in datas) {
                    if (entry.IsSelected) {
                        entryMsg.feelingsValues.Add(entry.Info.Name);
                    }
                }
            }
        }

        protected override View BtnNextView => BtnNext;
    }
}

/*
 * Runs the mood-entry step that asks which activities apply, shown as a selectable list built from
 * the configured activity entries. The constructor fills the list with only the first entry. Each
 * Prepare call then rebuilds the full list and restores selections from the incoming MoodEntryMsg.
 * BeforeHide writes the selected names back into that message. Tapping the next icon moves on.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Components.Popups.Moods.Steps.Renderers;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodActivityStep
    {
        public MoodActivityStep()
        {
            InitializeComponent();
            DelayShowing = 100;

            // Until Prepare runs, the list holds just the first configured activity.
            if (AppMechanics.Instance.moodsSettings.ActivitiesEntries.IsNullOrEmpty() == false)
            {
                ActivityList.ItemsSource = new List<MoodActivityData>
                {
                    new MoodActivityData {Info = AppMechanics.Instance.moodsSettings.ActivitiesEntries[0]}
                };
            }

            Title.Text = AppMechanics.Instance.moodsSettings.ActivityQuestion;
        }

        protected override View BtnNextView => BtnNext;

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            // A fresh list is built on every call, so any earlier selections are lost unless the
            // message below restores them.
            var currentActivites = AppMechanics.Instance.moodsSettings.ActivitiesEntries.ConvertAll(f =>
                new MoodActivityData
                {
                    Info = f
                });

            var msg = context as MoodEntryMsg;
            // A context that is not a MoodEntryMsg skips the restore, leaving every item
            // unselected.
            if (msg?.activityValues.IsNullOrEmpty() == false)
            {
                foreach (var activity in currentActivites)
                {
                    // Matching is by name: saved ["Work"] selects the item whose Info.Name is
                    // "Work", and saved names no longer configured are ignored.
                    activity.IsSelected = msg.activityValues.Contains(activity.Info.Name);
                }
            }

            ActivityList.ItemsSource = currentActivites;
        }

        public override void BeforeHide(object bindingContext)
        {
            base.BeforeHide(bindingContext);
            
            var msg = bindingContext as MoodEntryMsg;
            if (msg != null)
            {
                var currentActivites = ActivityList.ItemsSource as IList<MoodActivityData>;

                // The old values are cleared before the null check, so a list source that is not
                // an IList<MoodActivityData> leaves the message with an empty list.
                msg.activityValues = new List<string>();
                if (currentActivites == null) return;
                foreach (var activity in currentActivites)
                {
                    if (activity.IsSelected)
                    {
                        // Names are added in the configured list order, not in the order they were
                        // tapped.
                        msg.activityValues.Add(activity.Info.Name);
                    }
                }
            }
        }

        private void NextIcon_OnOnTapped(object sender, EventArgs e)
        {
            Next();
        }
    }
}

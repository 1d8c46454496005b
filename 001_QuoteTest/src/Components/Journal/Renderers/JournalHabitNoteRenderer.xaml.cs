/*
 * Displays one habit note wrapper in a journal list: the bound item fills the note text, habit
 * name and icon, and tapping it opens a habit preview popup for that item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalHabitNoteRenderer : ContentView
    {
        public JournalHabitNoteRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // If the binding context is null or of another type, the fields are not touched and
            // keep their previous values.
            var item = BindingContext as QuoteTest.Scripts.Messages.Habits.HabitNoteWrapper;
            if (item != null)
            {
                HabitNote.Text = item.Description;
                HabitName.Text = item.MyHabit?.Name;
                HabitIcon.Glyph = item.MyHabit?.Icon;
            }
        }

        private async void OnTapped(object sender, System.EventArgs e)
        {
            var item = BindingContext as QuoteTest.Scripts.Messages.Habits.HabitNoteWrapper;
            if (item != null)
            {
                // The popup receives both the habit and the wrapper, with the Highlight note
                // status.
                await QuoteTest.Components.Popups.Habits.HabitPreviewPopup.Show(item.MyHabit, QuoteTest.Components.Popups.Principles.PreviewPopup.NoteStatus.Highlight, item);
            }
        }

    }
}

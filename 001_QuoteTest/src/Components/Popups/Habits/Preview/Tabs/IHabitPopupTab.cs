/*
 * Lets a habit popup tab react when its habit is updated.
 */
namespace QuoteTest.Components.Popups.Habits.Preview.Tabs
{
    public interface IHabitPopupTab
    {
        void OnHabitUpdated();
    }
}

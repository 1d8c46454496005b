/*
 * Declares one query, IsOpen, reporting whether the keyboard is open.
 */
namespace QuoteTest.Scripts.Utilities.Keyboard
{
    public interface IKeyboardService
    {
        bool IsOpen();
    }
}

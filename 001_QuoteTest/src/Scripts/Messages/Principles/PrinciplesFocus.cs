/*
 * Describes which principle is in focus and its focus type, with requests to change that type and
 * to fetch it. Both replies return a full FocusPrincipleMsg rather than only the type.
 */
namespace QuoteTest.Scripts.Messages.Principles
{
    public class FocusPrincipleMsg
    {
        public long currentPrincipleId;
        public int focusType;
    }

    public class ChangeFocusPrincipleTypeRequest
    {
        public static string Url => "/principle/change_focus_type";
        public int newFocusType;
    }

    public class ChangeFocusPrincipleTypeResponse
    {
        public FocusPrincipleMsg newFocusPrincipleMsg;
    }

    public class FetchFocusPrincipleTypeRequest
    {
        public static string Url => "/principle/fetch_focus_type";
    }

    public class FetchFocusPrincipleTypeResponse
    {
        public FocusPrincipleMsg focusPrincipleMsg;
    }
}

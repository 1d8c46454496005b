using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.LocalNotifications
{
    /// <summary>
    /// A category of action buttons shown on a notification.
    /// </summary>
    public class ActionOptions
    {
        public string CategoryId { get; set; }
        public List<ActionData> Actions { get; set; }
    }

    /// <summary>
    /// One button: Name is shown, Identifier comes back as the tapped ActionIdentifier.
    /// </summary>
    public class ActionData
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}

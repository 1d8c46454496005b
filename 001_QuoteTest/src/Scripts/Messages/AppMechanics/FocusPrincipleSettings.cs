/*
 * Deserialized list of focus principle types, each with a numeric type plus name, title,
 * description and image link.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class FocusPrincipleSettings
    {
        public List<FocusPrincipleData> possibleTypes;

        public class FocusPrincipleData
        {
            public string name;
            public int type;
            public string description;
            public string title;
            public string imageLink;
        }
    }
}

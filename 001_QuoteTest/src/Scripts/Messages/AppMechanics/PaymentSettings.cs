/*
 * List of benefit texts read from the mechanics JSON.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class PaymentSettings
    {
        public List<string> Benefits;
    }
}

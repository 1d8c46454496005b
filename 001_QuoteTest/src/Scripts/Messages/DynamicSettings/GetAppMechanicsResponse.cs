/*
 * Wraps fetched mechanics; a null settings leaves AppMechanics.Instance unchanged.
 */
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Scripts.Messages.DynamicSettings
{
    public class GetAppMechanicsResponse
    {
        public AppMechanics.AppMechanics settings;
    }
}

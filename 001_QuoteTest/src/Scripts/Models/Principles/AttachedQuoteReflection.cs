/*
 * Wraps a principle reflection message and also exposes the quote attached to it, which is read
 * once from the message at construction.
 */
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Scripts.Models.Principles
{
    public class AttachedQuoteReflection : PrincipleReflectionWrapper
    {
        public Quote Quote { get; private set; }

        public AttachedQuoteReflection(PrincipleReflectionMsg reflectionMsg) : base(reflectionMsg)
        {
            Quote = reflectionMsg.attachedQuote;
        }
    }
}

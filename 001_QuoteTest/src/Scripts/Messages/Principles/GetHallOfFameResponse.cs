/*
 * Reply to the hall-of-fame request: a list of principle lists, which is null until set.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class GetHallOfFameResponse
    {
        public List<PrincipleListMsg> principleLists;
    }
}

/*
 * Request to mark one tutorial as finished by its id. The reply carries no fields.
 */
namespace QuoteTest.Scripts.Messages
{
    public class TutorialDefinition
    {
        public class FinishTutorialRequest
        {
            public static string Url => "/user/tutorial/finish";
            public int tutorialId;
        }

        public class FinishTutorialResponse { }
    }
}

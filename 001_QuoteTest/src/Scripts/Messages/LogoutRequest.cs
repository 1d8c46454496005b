/*
 * Body and reply for the logout endpoint: a prior-login flag and a duration go out, and a status
 * string comes back.
 */
namespace QuoteTest.Scripts.Messages
{
    public class LogoutRequest
    {
        public static string Url = "/user/logout";
        public bool hadLoginBefore;
        public long duration;
    }

    public class LogoutResponse
    {
        public string status;
    }
}

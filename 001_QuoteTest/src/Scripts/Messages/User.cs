/*
 * Core user record: id, name, email, experience and a numeric user type.
 */
namespace QuoteTest.Scripts.Messages
{
    public class User
    {
        public const int AdminUserType = 1389;
        public long id;
        public string username;
        public string email;
        public long experience;
        public int userType;
    }
}

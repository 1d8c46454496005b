/*
 * Sends a user's new device token and receives a status string in reply.
 */
namespace QuoteTest.Scripts.Messages
{
    public class UpdateDeviceTokenRequest
    {
        public static string Url = "/user/update_token";
        public long userId;
        public string deviceToken;
    }

    public class UpdateDeviceTokenResponse
    {
        public string status;
    }
}

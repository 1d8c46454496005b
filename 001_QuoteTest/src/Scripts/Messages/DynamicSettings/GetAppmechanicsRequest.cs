/*
 * Request body that AppMechanics.FetchAppMechanics fills with version, platform and build info,
 * sent with the Url path.
 */
namespace QuoteTest.Scripts.Messages.DynamicSettings
{
    public class GetAppmechanicsRequest
    {
        public string platform;
        public string buildVersion;
        public string buildNumber;
        public int mechanicsVersion;

        public static string Url => "/get_app_mechanics";
    }
}

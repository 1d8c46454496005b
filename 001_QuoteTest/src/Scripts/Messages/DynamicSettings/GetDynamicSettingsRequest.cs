/*
 * Request body carrying platform and build details, with its endpoint path in Url.
 */
namespace QuoteTest.Scripts.Messages.DynamicSettings
{
    public class GetDynamicSettingsRequest
    {
        public string platform;
        public string buildVersion;
        public string buildNumber;

        public static string Url => "/dynamic_settings";
    }
}

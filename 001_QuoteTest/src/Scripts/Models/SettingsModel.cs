/*
 * Singleton that fetches dynamic settings from the settings server at startup. It builds
 * AppSettings from them together with the topics and first quote, then loads app mechanics for the
 * named version. Login answers may later replace DynamicSettings through HandleDynamicSettings,
 * while AppSettings keeps the object stored by Initialize.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Models
{
    public class SettingsModel
    {
        /// <summary>
        /// Derived on each read, so flipping PRODUCTION changes DEV too.
        /// </summary>
        public static bool DEV => !PRODUCTION;
        public static bool PRODUCTION = true;

        public static SettingsModel Instance = new SettingsModel();

        private SettingsModel() {} // Singleton

        public AppSettings AppSettings { get; private set; }

        public async Task Initialize()
        {
            try
            {
                var request = new GetDynamicSettingsRequest
                {
                    platform = DeviceInfo.Platform.ToString(),
                    buildVersion = AppInfo.VersionString,
                    buildNumber = AppInfo.BuildString,
                };
                
                // Sent to DynamicServerAddress rather than the main server.
                GetDynamicSettingsResponse response =
                    await RestService.Instance.SendRequest<GetDynamicSettingsResponse>(DynamicServerAddress,
                        GetDynamicSettingsRequest.Url, request, true);
                
                // A null response leaves DynamicSettings unset, so Initialized stays false and
                // later login steps see no settings.
                if (response != null)
                {
                    DynamicSettings = response.settings;

                    AppSettings = new AppSettings(DynamicSettings, new LoginSettings(response.topicsConfig, response.firstQuote));
                    Debug.WriteLine("SettingsModel: version = " + response.settings.appMechanicsVersion);

                    await AppMechanics.Load(response.settings.appMechanicsVersion);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from AppMechanics.Load, is only tracked. Settings
                // stored before the failure are kept.
                AnalyticsTracker.TrackError(e, "Failed to fetch dynamic settings... ");
            }
        }

        /// <summary>
        /// Settings that came with a login answer replace the current ones; null keeps them.
        /// </summary>
        public void HandleDynamicSettings(DynamicSettings dynamicSettings)
        {
            if (dynamicSettings != null)
            {
                DynamicSettings = dynamicSettings;
            }
        }

        /// <summary>
        /// Read once when the type is initialized. The QUOTETEST_SERVER environment variable
        /// overrides the built-in address.
        /// </summary>
        public static readonly string DynamicServerAddress = System.Environment.GetEnvironmentVariable("QUOTETEST_SERVER") ?? "https://settings.example";

        public DynamicSettings DynamicSettings { get; private set; }
        public bool Initialized => DynamicSettings != null;
    }
}

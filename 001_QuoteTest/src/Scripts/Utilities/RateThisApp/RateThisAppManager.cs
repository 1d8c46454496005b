using System;
using QuoteTest.Components.Popups.RateThisApp;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Models;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.RateThisApp
{
    /// <summary>
    /// Asks for a store review when a habit streak grows, as the dynamic settings allow: not in
    /// the first days after registration, and not again for a while after the user answered.
    /// </summary>
    public static class RateThisAppManager
    {
        private const string NextPromptTimestampKey = "RateThisAppNextPromptTimestamp";

        private static RateThisAppSettings Settings => SettingsModel.Instance.DynamicSettings?.RateThisAppSettings;

        public static bool IsEnabled => Settings != null && Settings.Enabled;

        public static void Rate()
        {
            DependencyService.Get<RateThisAppDependecy>()?.Rate();
        }

        public static void OnStreakIncreased()
        {
            if (!IsEnabled || !Settings.StreakIncreaseEnabled)
            {
                return;
            }

            if ((TimeUtil.GetTodayMidnight() - LoginModel.Instance.RegistrationDateMidnight).TotalDays < Settings.DaysAfterRegistration)
            {
                return;
            }

            if (UserPlayerPrefs.GetLong(NextPromptTimestampKey) > TimeUtil.UtcNow())
            {
                return;
            }

            RateThisAppPrompt.Show(rated =>
            {
                int delayInDays = rated ? Settings.SuccessRateAgainDelayInDays : Settings.FailRageAgainDelayInDays;
                UserPlayerPrefs.AddLong(NextPromptTimestampKey, TimeUtil.UtcNow() + (long)TimeSpan.FromDays(delayInDays).TotalMilliseconds);
                if (rated)
                {
                    Rate();
                }
            });
        }
    }
}

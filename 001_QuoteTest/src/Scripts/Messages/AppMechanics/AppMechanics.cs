/*
 * Loads the app-wide mechanics settings into the static Instance and prepares them for use. For a
 * positive version, Load tries a locally cached copy for that version, then the server, and caches
 * what the server returns. If neither gives an object, or the version is zero or less, it reads
 * the unversioned AppMechanics.json. After a successful load, Configure rebuilds the shared
 * feature lookup in FeatureInfos. Load must therefore finish before Instance or
 * FeatureInfos.GetFeatureInfoById is used.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class AppMechanics
    {
        public static AppMechanics Instance { get; private set; }
        public const string AppMechancisPath = "appmechanics/{0}/AppMechanics.json";
        /// <summary>
        /// This field, decisionMakingSettings, userLevelSettings and feedSettings start as new
        /// objects, so they are non-null when the JSON leaves them out; the other settings fields
        /// stay null in that case.
        /// </summary>
        public PrincipleSettings principleSettings = new PrincipleSettings();
        public DecisionMakingSettings decisionMakingSettings = new DecisionMakingSettings();
        public CoreValueGraphData coreValueGraphData;
        public FocusPrincipleSettings focusPrincipleSettings;
        public VariableRewardSettings variableRewardSettings;
        public LifeChartSettings lifeChartSettings;
        public UserLevelSettings userLevelSettings = new UserLevelSettings();
        public ArchetypeSettings archetypeSettings;
        public FeatureInfos featureInfos;
        public TutorialSettings tutorialSettings;
        public ChallengeSettings challengeSettings;
        public LeaderboardSettings leaderboardSettings;
        public PaymentSettings paymentSettings;
        public FeedSettings feedSettings = new FeedSettings();
        public HabitSettings habitSettings;
        public MoodsSettings moodsSettings;
        public JourneySettings journeySettings;
        public DisciplineSettings disciplineSettings;

        public static async Task Load(int version)
        {
            // Instance is not cleared first. If both the cache and the fetch fail, an object left
            // by an earlier Load survives, and the default file is not read.
            if (version > 0)
            {
                if (!LoadVersion(version))
                {
                    await FetchAppMechanics(version);
                }

                // Also reached when cached text deserializes to null: LoadVersion still reports
                // success, so no fetch happens and the default file is used instead.
                if (Instance == null)
                {
                    AnalyticsTracker.TrackError(new Exception("Failed to load any app mechanics, loading defautl"));
                    Instance = LoadFromFile();
                }
            }
            else
            {
                Instance = LoadFromFile();
            }

            // Exceptions from reading or parsing the default file are not caught and propagate out
            // of Load.
            if (Instance == null)
            {
                throw new Exception("App Mechanics not loaded properly");
            }

            Instance.Configure();
        }

        /// <summary>
        /// Returns true only when non-empty cached text deserialized without throwing. A missing
        /// file, empty text or bad JSON yields false, so Load falls through to the server.
        /// </summary>
        private static bool LoadVersion(int version)
        {
            var text = ReadAppMechanicsVersion(version);
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    Instance = Deserialize(text);
                    return true;
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to deserialize AppMechanics for version = " + version);
            }
            
            return false;
        }
        
        /// <summary>
        /// Builds the request from the version and the device's platform, app version and build
        /// string. It sends the request to the address in the QUOTETEST_SERVER environment
        /// variable, or to a built-in default. A null response or null settings leaves Instance
        /// untouched, and Load's null check then picks the fallback.
        /// </summary>
        private static async Task FetchAppMechanics(int version)
        {
            var getAppMechanicsRequest = new GetAppmechanicsRequest();
            getAppMechanicsRequest.mechanicsVersion = version;
            getAppMechanicsRequest.platform = DeviceInfo.Platform.ToString();
            getAppMechanicsRequest.buildVersion = AppInfo.VersionString;
            getAppMechanicsRequest.buildNumber = AppInfo.BuildString;

            GetAppMechanicsResponse getAppMechanicsResponse = await RestService.Instance.SendRequest<GetAppMechanicsResponse>(System.Environment.GetEnvironmentVariable("QUOTETEST_SERVER") ?? "https://settings.sampleapp.example", GetAppmechanicsRequest.Url, getAppMechanicsRequest, false);
            if (getAppMechanicsResponse != null && getAppMechanicsResponse.settings != null)
            {
                Instance = getAppMechanicsResponse.settings;
                if (Instance != null)
                {
                    WriteFile(getAppMechanicsResponse.settings, version);
                }
            }
        }

        /// <summary>
        /// Stores fetched settings as JSON under the documents folder, at the same relative path
        /// that ReadAppMechanicsVersion reads. The directory is created first because
        /// File.WriteAllText does not create folders. Any failure is only tracked, so a failed
        /// write never stops the load.
        /// </summary>
        private static void WriteFile(AppMechanics appMechanics, int version)
        {
            try
            {
                string text = JsonConvert.SerializeObject(appMechanics);
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + AppMechancisPath.SwapPlaceholders(version));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to store app mehchanics for version = " + version);
            }
        }

        /// <summary>
        /// Any read error, such as no cached copy yet, is tracked and turned into null, which
        /// LoadVersion treats as a cache miss.
        /// </summary>
        private static string ReadAppMechanicsVersion(int version)
        {
            try
            {
                return FilesUtil.ReadAllText(AppMechancisPath.SwapPlaceholders(version));
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e, "Failed to load AppMechanics for version = " + version);
            }

            return null;
        }

        /// <summary>
        /// Unlike the versioned read, this read and parse are unguarded, so their exceptions reach
        /// Load's caller.
        /// </summary>
        private static AppMechanics LoadFromFile()
        {
            return Deserialize(FilesUtil.ReadAllText("AppMechanics.json"));
        }

        private static AppMechanics Deserialize(string text)
        {
            return JsonConvert.DeserializeObject<AppMechanics>(text);
        }

        /// <summary>
        /// When featureInfos is null, the static feature map is not cleared and keeps the entries
        /// from any earlier Configure.
        /// </summary>
        private void Configure()
        {
            featureInfos?.Configure();
        }
    }
}

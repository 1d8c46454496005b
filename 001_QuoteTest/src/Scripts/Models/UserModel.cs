using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models
{
    /// <summary>
    /// The logged-in user and the features unlocked for them, filled from the login response. The
    /// user id and name are stored on the device so the next start logs in the same user.
    /// </summary>
    public class UserModel
    {
        private const string UserIdKey = "user_id";
        private const string UsernameKey = "username";

        public static UserModel Instance = new UserModel();

        public event Action UserUpdated;
        public event Action FeatureStatsUpdated;
        public event Action OnLevelUp;

        /// <summary>
        /// Null until the first login and after logout.
        /// </summary>
        public User User { get; private set; }

        /// <summary>
        /// Nothing unlocked until the login response says otherwise.
        /// </summary>
        public FeatureStatus FeatureStatus { get; private set; } = new FeatureStatus();

        public long UserId => User?.id ?? -1;
        public string Username => User?.username;
        public bool IsAdmin => User != null && User.userType == User.AdminUserType;
        public bool IsAccountSecured => !string.IsNullOrEmpty(User?.email);
        public int UserLevel => AppMechanics.Instance.userLevelSettings.CalculateLevel(User?.experience ?? 0);

        public bool HasUnlockedAllFeatures => FeatureStatus.unlockedAll;
        public bool IsCreatingPlaylistUnlocked => HasUnlockedAllFeatures;
        public bool HasUnlockedFullSearch => FeatureStatus.hasFullSearch;
        public bool ShowQuotesForLockedPlaylists => FeatureStatus.showQuotesForLockedPlaylists;
        public bool CanOpenAuthorFromQuote => FeatureStatus.canOpenAuthorFromQuote;
        public int MaxNumberOfLikedQuotes => FeatureStatus.maxNumberOfLikedQuotes;
        public int MaxNumberOfCreatedQuotes => FeatureStatus.maxNumberOfCreatedQuotes;
        public int MaxNumberOfActivePlaylists => FeatureStatus.maxNumberActivePlaylists;

        /// <summary>
        /// The id of the last user logged in on this device, -1 when there is none.
        /// </summary>
        public Task<long> GetStoredUserId()
        {
            return Task.FromResult(PlayerPrefsUtil.HasKey(UserIdKey) ? PlayerPrefsUtil.GetLong(UserIdKey) : -1);
        }

        public Task<string> GetStoredUsername()
        {
            return Task.FromResult(PlayerPrefsUtil.GetObject<string>(UsernameKey));
        }

        public void Initialize(LoginResponse loginResponse)
        {
            User = loginResponse.user;
            FeatureStatus = loginResponse.featureStatus;
            StoreUser();

            UserUpdated?.Invoke();
            FeatureStatsUpdated?.Invoke();
        }

        /// <summary>
        /// Forgets the user on this device; the caller starts the next login.
        /// </summary>
        public void Logout()
        {
            User = null;
            FeatureStatus = new FeatureStatus();
            PlayerPrefsUtil.AddLong(UserIdKey, -1);
            PlayerPrefsUtil.AddObject(UsernameKey, null);
            Application.Current.SavePropertiesAsync();

            LoginModel.Instance.IsLoggedIn = false;
            RestService.ServerToken = null;
            PaymentModel.Instance.OnLogout();
        }

        public void UpdateFeatureStatus(FeatureStatus featureStatus)
        {
            FeatureStatus = featureStatus;
            FeatureStatsUpdated?.Invoke();
        }

        /// <summary>
        /// Adds experience the server has already granted. OnLevelUp fires when the level changes;
        /// UserUpdated only when asked.
        /// </summary>
        public void AddExperience(long experience, bool notifyUserUpdated)
        {
            int previousLevel = UserLevel;
            User.experience += experience;

            if (UserLevel != previousLevel)
            {
                OnLevelUp?.Invoke();
            }

            if (notifyUserUpdated)
            {
                UserUpdated?.Invoke();
            }
        }

        public async Task ClaimGift()
        {
            var response = await RestService.Instance.SendRequestToMainServer<ClaimGiftResponse>(ClaimGiftRequest.Url, new ClaimGiftRequest());
            if (response != null)
            {
                UpdateFeatureStatus(response.featureStatus);
            }
        }

        /// <summary>
        /// Debug menu: asks the server to unlock (true) or lock (false) everything for this user.
        /// </summary>
        public async void ChangeLockState(bool unlockAll)
        {
            var request = new CheatDefinition.BecomePremiumRequest
            {
                userId = UserId,
                shouldBecomePremium = unlockAll,
            };

            var response = await RestService.Instance.SendRequestToMainServer<CheatDefinition.BecomePremiumResponse>(CheatDefinition.BecomePremiumRequest.Url, request);
            if (response != null)
            {
                UpdateFeatureStatus(response.featureStatus);
            }
        }

        /// <summary>
        /// Null when the request fails.
        /// </summary>
        public async Task<SecureAccountResponse> SecureAccount(string email, string password)
        {
            var request = new SecureAccountRequest
            {
                email = email,
                password = password,
            };

            var response = await RestService.Instance.SendRequestToMainServer<SecureAccountResponse>(SecureAccountRequest.Url, request);
            if (response != null && response.success)
            {
                User.email = email;
                UserUpdated?.Invoke();
            }

            return response;
        }

        public Task<GetAccountInfoResponse> GetAccountInfo(long userId)
        {
            return RestService.Instance.SendRequestToMainServer<GetAccountInfoResponse>(GetAccountInfoRequest.Url,
                new GetAccountInfoRequest { userId = userId });
        }

        /// <summary>
        /// True when the server took the new name.
        /// </summary>
        public async Task<bool> EditUsername(string newUsername)
        {
            var response = await RestService.Instance.SendRequestToMainServer<EditUsernameResponse>(EditUsernameRequest.Url,
                new EditUsernameRequest { newUsername = newUsername });
            if (response == null || !response.success)
            {
                return false;
            }

            User.username = newUsername;
            StoreUser();
            UserUpdated?.Invoke();
            return true;
        }

        /// <summary>
        /// Install attribution from Kochava, forwarded to the server.
        /// </summary>
        public async void OnAttributionReceived(string attribution)
        {
            await RestService.Instance.SendRequestToMainServer<AnalyticsDefinition.SendAttributionDataResponse>(
                AnalyticsDefinition.SendAttributionDataRequest.Url,
                new AnalyticsDefinition.SendAttributionDataRequest { attribution = attribution });
        }

        private void StoreUser()
        {
            PlayerPrefsUtil.AddLong(UserIdKey, User.id);
            PlayerPrefsUtil.AddObject(UsernameKey, User.username);
            Application.Current.SavePropertiesAsync();
        }
    }
}

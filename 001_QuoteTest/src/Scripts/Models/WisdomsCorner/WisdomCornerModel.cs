/*
 * Holds Wisdom Corner content fetched from the main server in a single shared instance:
 * recommendation categories, search page content and the next unlock refresh timestamp.
 * InitializeFromLoginResponse seeds the timestamp and drops the ModelUpdated listeners.
 * GetRecommendations replaces Categories, forwards the unlocked playlist ids to PlaylistsModel and
 * then raises ModelUpdated. GetSearchContent fills SearchPageContentWrapper without raising any
 * event, and GetRecommendedPlaylistsForActive returns the server response unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;

using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.WisdomsCorner;
using System.Collections.ObjectModel;
using QuoteTest.Scripts.Models.Playlists;
using static QuoteTest.Scripts.Messages.AppMechanics.AppMechanics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.WisdomsCorner
{
    public class WisdomCornerModel
    {
        public static readonly WisdomCornerModel Instance = new WisdomCornerModel();
		
		/// <summary>
		/// A plain delegate field, so assigning to it replaces other listeners; it is also cleared
		/// on each login.
		/// </summary>
		public Action ModelUpdated;
        public ObservableCollection<CategoryDefinitionWrapper> Categories;
        public SearchPageContentWrapper SearchPageContentWrapper;

        public long ContentUpdateRefreshTimestamp { get; private set; }

        /// <summary>
        /// An empty category list counts as not fetched, the same as null.
        /// </summary>
        public bool IsRecommendationsFetched { get => Categories != null && Categories.Count > 0; }
        public bool IsSearchPageContentFetched { get => SearchPageContentWrapper != null; }
        private WisdomCornerModel()
        {
        }

        public void InitializeFromLoginResponse(LoginResponse response)
        {
            ContentUpdateRefreshTimestamp = response.unlockContentNextRefreshTimestamp;
            ModelUpdated = null;
        }

        public async Task GetRecommendations()
        {
            GetWisdomCornerRecommendationsRequest request = new GetWisdomCornerRecommendationsRequest();
            GetWisdomCornerRecommendationsResponse response = await RestService.Instance.SendRequestToMainServer<GetWisdomCornerRecommendationsResponse>("/wisdomcorner/recommendations", request);
            // A null response or a null category list leaves Categories, the timestamp and the
            // playlists untouched, and no update is raised.
            if (response != null &&
                response.categoryDefinitions != null)
            {
                PlaylistsModel.Instance.OnUpdatedUnlockedPlaylists(response.unlockedPlaylistIds);
                ContentUpdateRefreshTimestamp = response.unlockedContentNextRefreshTimestamp;

                // update wrapper after receiving response
                var categoryList = response.categoryDefinitions;
                // A new collection replaces the old one rather than being updated in place, with
                // each category definition mapped through CategoryDefinitionWrapper.GetWrapper.
                Categories = new ObservableCollection<CategoryDefinitionWrapper>(categoryList
                                                    .Select(CategoryDefinitionWrapper.GetWrapper)
                                                    .ToList());



                // Raised only after Categories and the timestamp are set, so listeners read the
                // new state.
                ModelUpdated?.Invoke();
            }
        }

        public async Task GetSearchContent()
        {
            GetWisdomCornerSearchContentRequest request = new GetWisdomCornerSearchContentRequest();
            GetWisdomCornerSearchContentResponse response = await RestService.Instance.SendRequestToMainServer<GetWisdomCornerSearchContentResponse>("/wisdomcorner/search_content", request);
            if (response != null && response.searchPageContent != null)
            {
                SearchPageContentWrapper = new SearchPageContentWrapper(response.searchPageContent);
            }
        }

        public async Task<GetRecommendedPlaylistForActiveResponse> GetRecommendedPlaylistsForActive()
        {
            GetRecommendedPlaylistForActiveRequest request = new GetRecommendedPlaylistForActiveRequest();
            GetRecommendedPlaylistForActiveResponse response = await RestService.Instance.SendRequestToMainServer<GetRecommendedPlaylistForActiveResponse>(GetRecommendedPlaylistForActiveRequest.Url, request);
            // Returned as is, including null, without changing any model state.
            return response;
        }
    }
}

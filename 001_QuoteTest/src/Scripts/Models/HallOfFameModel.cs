/*
 * Holds the hall-of-fame principle lists for the session, filled from the login response or
 * fetched from the server when empty, and kept sorted by unlock level. GetRandomUnlocked and
 * GetUnlockedOnLevel read only that cached list, so they return null until one of those sources
 * has filled it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models
{
    public class HallOfFameModel
    {
        public static HallOfFameModel Instance = new HallOfFameModel();

        /// <summary>
        /// Null after Clear or after a login without hall-of-fame data; otherwise sorted by unlock
        /// level.
        /// </summary>
        public List<PrincipleListWrapper> HallOfFameLists { get; private set; }

        private HallOfFameModel() { }

        public void InitializeWithLoginResponse(LoginResponse loginResponse)
        {
            Clear();
            if (loginResponse.hallOfFame != null)
            {
                SetHallOfLists(loginResponse.hallOfFame);
            }
        }

        public async Task<List<PrincipleListWrapper>> Fetch()
        {
            // A cached non-empty list is returned without a request; a null or empty one triggers
            // a fetch.
            if (!HallOfFameLists.IsNullOrEmpty())
            {
                return HallOfFameLists;
            }

            var request = new GetHallOfFameRequest();

            var response = 
                await RestService.Instance.SendRequestToMainServer<GetHallOfFameResponse>(GetHallOfFameRequest.Url, request);

            // When the reply is missing, the cache is left as it was, so the result can still be
            // null or empty.
            if (response != null && response.principleLists != null)
            {
                SetHallOfLists(response.principleLists);
            }

            return HallOfFameLists;
        }

        public PrincipleListWrapper GetRandomUnlocked()
        {
            if (HallOfFameLists.IsNullOrEmpty())
            {
                return null;
            }

            // A list qualifies when unlocked and either free or the user is premium; e.g. with A
            // locked, B unlocked premium and C unlocked free, a non-premium user can only get C.
            bool isPremium = UserModel.Instance.FeatureStatus.premium;
            List<PrincipleListWrapper> unlockedPrinciples = new List<PrincipleListWrapper>();
            for (int i = 0; i < HallOfFameLists.Count; i++)
            {
                PrincipleListWrapper principleList = HallOfFameLists[i];
                if (principleList.IsUnlocked && (!principleList.IsPremium || isPremium))
                {
                    unlockedPrinciples.Add(principleList);
                }
            }

            // Shuffling and then taking the first item picks one qualifying list at random.
            unlockedPrinciples.Shuffle();

            if (unlockedPrinciples.Count > 0)
            {
                return unlockedPrinciples[0];
            }

            return null;
        }

        public void Clear()
        {
            HallOfFameLists = null;
        }

        private void SetHallOfLists(List<PrincipleListMsg> principleListMsgs)
        {
            // Principles inside each list are sorted by id, then the lists themselves are ordered
            // by unlock level.
            HallOfFameLists = principleListMsgs.ConvertAll(PrincipleListWrapper.GetWrapperSortedPrinciplesById);
            HallOfFameLists.Sort(PrincipleListWrapper.SortByUnlockLevel);
        }

        public PrincipleListWrapper GetUnlockedOnLevel(int level, bool isPremium)
        {
            if (HallOfFameLists.IsNullOrEmpty())
            {
                return null;
            }

            for (int i = 0; i < HallOfFameLists.Count; i++)
            {
                PrincipleListWrapper principleList = HallOfFameLists[i];
                // isPremium must equal the list's own premium flag, not the user's status; the
                // first hit in unlock-level order is returned.
                if (principleList.UnlockLevel == level && principleList.IsPremium == isPremium)
                {
                    return principleList;
                }
            }

            return null;
        }
    }
}

/*
 * Singleton that lists usable principle lists and keeps a local cache of decision entries in sync
 * with the main server. Entries stays null until FetchHistory gets a usable response. CreateEntry
 * and DeleteDecisionEntry update that cache first, then await the server request. CreateEntry also
 * reports a finished decision-making action to VariableRewardModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using QuoteTest.Scripts.Communication;
using static QuoteTest.Scripts.Messages.DecisionMakingDefinition;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models {
    public class DecisionMakingModel {

        public static DecisionMakingModel Instance = new DecisionMakingModel();

        public ObservableCollection<DecisionMakingEntry> Entries;

        private DecisionMakingModel() {

        }

        /// <summary>
        /// True only when at least one principle list contains principles.
        /// </summary>
        public bool CanUse() {
            return !GetPossiblePrincipleLists().IsNullOrEmpty();
        }

        public List<PrincipleListWrapper> GetPossiblePrincipleLists() {
            var allLists = PrinciplesModel.Instance.AllMyPrincipleList;
            var possibleLists = new List<PrincipleListWrapper>();
            foreach (var list in allLists) {
                if (list.Principles.Count > 0) {
                    possibleLists.Add(list);
                }
            }
            return possibleLists;
        }

        public async Task CreateEntry(string decisionText, List<OnePrincipleScore> answers) {
            var request = new CreateDecisionEntryRequest {
                newEntry = new DecisionMakingEntry {
                    decisionText = decisionText,
                    scores = answers,
                    createdTimestamp = Utilities.TimeUtil.UtcNow()
                }
            };
            // Inserting at index 0 keeps the newest-first order FetchHistory sorts into; before
            // the first fetch no cache exists to update.
            if (Entries != null) {
                Entries.InsertSafe(0, request.newEntry);
            }
            await RestService.Instance.SendRequestToMainServer<CreateDecisionEntryResponse>(CreateDecisionEntryRequest.Url, request);
            // Runs only after the create request has been awaited.
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.DecisionMaking);
        }

        public async Task<IList<DecisionMakingEntry>> FetchHistory() {
            // Once loaded, the cached collection is returned without contacting the server, so
            // later local inserts and removals are what callers see.
            if (Entries != null) {
                return Entries;
            }
            var request = new FetchDecisionMakingHistoryRequest();
            var response = await RestService.Instance.SendRequestWithoutRetryToMainServer<FetchDecisionMakingHistoryResponse>(FetchDecisionMakingHistoryRequest.Url, request);
            if (response != null && response.entries != null) {
                // Comparing b to a sorts by createdTimestamp descending, e.g. timestamps 5 and 9
                // end up as 9, 5.
                response.entries.Sort((DecisionMakingEntry a, DecisionMakingEntry b) => {
                    return b.createdTimestamp.CompareTo(a.createdTimestamp);
                });
                Entries = new ObservableCollection<DecisionMakingEntry>(response.entries);
                return Entries;
            }
            // Entries stays null here, so the next call fetches from the server again.
            return new List<DecisionMakingEntry>();
        }

        public async Task DeleteDecisionEntry(long decisionEntryId) {
            var request = new DeleteDecisionEntryRequest {
                decisionEntryId = decisionEntryId
            };
            // Only the first entry with a matching id is removed; with no match the cache is
            // unchanged but the delete request is still sent.
            int indexToRemove = -1;
            for (int index = 0; index < Entries.Count; index++) {
                if (Entries[index].id == decisionEntryId) {
                    indexToRemove = index;
                    break;
                }
            }
            if (indexToRemove != -1) {
                Entries.RemoveAt(indexToRemove);
            }
            await RestService.Instance.SendRequestToMainServer<DeleteDecisionEntryResponse>(DeleteDecisionEntryRequest.Url, request);
        }

    }
}

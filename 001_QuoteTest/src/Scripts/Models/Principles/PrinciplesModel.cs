/*
 * Keeps the user's principle lists in one shared instance and sends each principle, list,
 * reflection and attached-quote change to the main server. Initialize must run first. It resets
 * every event hook, puts the life principles at index 0 of AllMyPrincipleList, and adds the user's
 * other lists after it. Most operations change the wrapped collections locally and then raise the
 * matching Action so views can react. Some calls await the server before changing local state, and
 * others change local state without waiting for the reply.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Communication;
using System.Runtime;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Principles
{
	public class PrinciplesModel
	{
		public static readonly PrinciplesModel Instance = new PrinciplesModel();

		/// <summary>
		/// After Initialize, index 0 holds LifePrinciples; new lists are inserted at index 1, ahead
		/// of older custom lists.
		/// </summary>
		public readonly ObservableCollection<PrincipleListWrapper> AllMyPrincipleList = new ObservableCollection<PrincipleListWrapper>();

		/// <summary>
		/// Plain Action fields rather than events, so any caller can replace or invoke them;
		/// Initialize nulls all of them, so subscribers must attach after it runs.
		/// </summary>
		public Action PrincipleReflected;
		public Action PrincipleEdited;
		public Action<PrincipleWrapper> PrincipleAdded;
		public Action<PrincipleWrapper> OnPrincipleDeleted;
		public Action<PrincipleListWrapper> OnDeletedList;
		public Action<PrincipleWrapper> OnReflectSkip;
		public Action<PrincipleReflectionWrapper> OnDeletedReflection;
		public Action<PrincipleReflectionWrapper> OnReflectionUpdated;
		public Action<PrincipleReflectionWrapper> OnNoteAdded;
		public Action<PrincipleListWrapper> PrincipleListAdded;
		public Action<AttachedQuoteReflection> OnQuoteAttached;
		public Action<AttachedQuoteReflection> OnQuoteDeAttached;

		private PrinciplesModel()
		{

		}

		/// <summary>
		/// Set only by Initialize; MoodPrincipleWrapper reads it, so that getter needs Initialize
		/// to have run.
		/// </summary>
		public PrincipleListWrapper LifePrinciples { get; private set; }

		/// <summary>
		/// Counts per list, so a principle held in two lists is counted twice.
		/// </summary>
		public int NumberOfAllMyPrinciples
		{
			get
			{
				int numberOfPrinciples = 0;
				foreach (var principleList in AllMyPrincipleList)
				{
					numberOfPrinciples += principleList.Principles.Count;
				}

				return numberOfPrinciples;
			}
		}

		/// <summary>
		/// Returns the first life principle flagged as mood, searching only LifePrinciples, or null
		/// when none is flagged.
		/// </summary>
		public PrincipleWrapper MoodPrincipleWrapper
		{
			get
			{
				foreach (PrincipleWrapper principle in LifePrinciples.Principles)
				{
					if (principle.IsMoodPrinciple)
					{
						return principle;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// loginResponse.lifePrinciples is passed straight to GetWrapper, which dereferences it, so
		/// it must be present; myPrincipleLists may be null.
		/// </summary>
		public void Initialize(LoginResponse loginResponse)
		{
			this.LifePrinciples = PrincipleListWrapper.GetWrapper(loginResponse.lifePrinciples);

			this.PrincipleReflected = null;
			this.PrincipleEdited = null;
			this.PrincipleAdded = null;
			this.OnPrincipleDeleted = null;
			this.OnDeletedList = null;
			this.OnReflectSkip = null;
			this.OnDeletedReflection = null;
			this.OnReflectionUpdated = null;
			this.OnNoteAdded = null;
			this.PrincipleListAdded = null;
			this.OnQuoteAttached = null;
			this.OnQuoteDeAttached = null;

			this.AllMyPrincipleList.Clear();
			this.AllMyPrincipleList.Add(this.LifePrinciples);
			if (loginResponse.myPrincipleLists != null)
			{
				for (int i = 0; i < loginResponse.myPrincipleLists.Count; i++)
				{
					var list = PrincipleListWrapper.GetWrapper(loginResponse.myPrincipleLists[i]);
					this.AllMyPrincipleList.Add(list);
				}
			}
		}

		public async Task<List<string>> GetRecommendedCoreValues(string principleText)
		{
			GetRecommendedCoreValuesRequest request = new GetRecommendedCoreValuesRequest
			{
				principle = principleText
			};

			// Returns null when the server gives no response.
			var response = await RestService.Instance.SendRequestToMainServer<GetRecommendedCoreValueResponse>(GetRecommendedCoreValuesRequest.Url, request);
			return response?.result;
		}

		/// <summary>
		/// The new principle goes to index 0 of the given list, and PrincipleAdded fires before the
		/// reward is recorded; a missing response or principle returns null with no side effects.
		/// </summary>
		public async Task<PrincipleWrapper> CreatePrinciple(PrincipleListWrapper principleList, CreatePrincipleRequest request)
		{
			var response = await RestService.Instance.SendRequestToMainServer<CreatePrincipleResponse>(CreatePrincipleRequest.Url, request);
			if (response?.principle != null)
			{
				var p = PrincipleWrapper.GetWrapper(response.principle);
				principleList.Principles.InsertSafe(0, p);
				PrincipleAdded?.Invoke(p);
				VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.AddPrinciple);
				return p;

			}
			
			return null;
		}

		/// <summary>
		/// Local only: marks the principle skipped and notifies, with no server request.
		/// </summary>
		public void SkipReflect(PrincipleWrapper principle)
		{
			principle.SetSkipped();
			OnReflectSkip?.Invoke(principle);
		}

		/// <summary>
		/// Local removal runs before the request, so views update at once; OnPrincipleDeleted fires
		/// after the request finishes, without checking the response.
		/// </summary>
		public async Task DeletePrinciple(PrincipleWrapper principleWrapper)
		{
			for (int i = 0; i < AllMyPrincipleList.Count; i++)
			{
				var list = AllMyPrincipleList[i];
				for (int j = 0; j < list.Principles.Count; j++)
				{
					if (list.Principles[j].Id == principleWrapper.Id)
					{
						list.Principles.Remove(principleWrapper);
					}
				}
			}

			var request = new DeletePrincipleRequest()
			{
				principleId = principleWrapper.Id
			};

			await RestService.Instance.SendRequestToMainServer<DeletePrincipleResponse>(DeletePrincipleRequest.Url, request);
			OnPrincipleDeleted?.Invoke(principleWrapper);
		}

		/// <summary>
		/// The wrapper is updated first, so the request below carries the new title and core value.
		/// </summary>
		public void EditPrinciple(PrincipleWrapper principleWrapper, string newTitle, string newCoreValue)
		{
			principleWrapper.UpdateTitle(newTitle);
			principleWrapper.UpdateCoreValue(newCoreValue);

			for (int i = 0; i < AllMyPrincipleList.Count; i++)
			{
				PrincipleListWrapper pl = AllMyPrincipleList[i];
				var pw = pl.Principles.Find(p => p.Id == principleWrapper.Id);
				if (pw != null)
				{
					var changeIdx = pl.Principles.IndexOf(pw);
					// Writing the same instance back at its index makes the ObservableCollection
					// raise a Replace notification, so bound views redraw the edited item.
					pl.Principles[changeIdx] = pw;
				}
			}

			var request = new EditPrincipleRequest
			{
				principleId = principleWrapper.Id,
				title = principleWrapper.Title,
				coreValue = principleWrapper.CoreValue,
			};
			// Not awaited: PrincipleEdited fires before the server has answered.
			RestService.Instance.SendRequestToMainServer<EditPrincipleResponse>(EditPrincipleRequest.Url, request);
			PrincipleEdited?.Invoke();
		}

		/// <summary>
		/// First match wins, searching lists in order, so life principles are checked first.
		/// </summary>
		public PrincipleWrapper FindPrincipleById(long principleId)
		{
			foreach (var list in AllMyPrincipleList)
			{
				for (int j = 0; j < list.Principles.Count; j++)
				{
					var principle = list.Principles[j];
					if (principle.Id == principleId)
					{
						return principle;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// autoReflect false marks a user-written note; ReflectOnPrinciple sends true.
		/// </summary>
		public async Task AddNoteOnPrinciple(PrincipleWrapper principle, string description, bool isPublic)
		{
			var request = new ReflectPrincipleRequest()
			{
				principleId = principle.Id,
				description = description,
				reflectionPublic = isPublic,
				autoReflect = false
			};

			// Experience rises before the request and is kept even if no reflection comes back.
			principle.IncreaseExperience();
			var response = await RestService.Instance.SendRequestToMainServer<ReflectPrincipleResponse>(ReflectPrincipleRequest.Url, request);
			if (response?.reflection != null)
			{
				var reflectionWrapper = PrincipleReflectionWrapper.GetWrapper(principle, response.reflection);

				principle.Reflections.InsertSafe(0, reflectionWrapper);
				VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.AddNoteOnPrinciple);
				OnNoteAdded?.Invoke(reflectionWrapper);

				// The interest update is handed to TaskUtil.InvokeOnMainThread with a delay
				// argument of 1000, after the note has been added and announced.
				if (response.interestUpdateResponse != null)
				{
					TaskUtil.InvokeOnMainThread(() =>
					{
						UserInterestModel.Instance.UpdateState(response.interestUpdateResponse, InterestUpdateSource.AddPrincipleNote);
					}, 1000);
				}
			}
		}

		/// <summary>
		/// Sends the wrapper's current Description and ReflectionPublic, so call it after
		/// PrincipleReflectionWrapper.Update.
		/// </summary>
		public async Task UpdateReflection(PrincipleReflectionWrapper principleReflectionWrapper)
		{
			var request = new UpdatePrincipleReflectionRequest()
			{
				reflectionId = principleReflectionWrapper.Id,
				description = principleReflectionWrapper.Description,
				reflectionPublic = principleReflectionWrapper.ReflectionPublic,
			};
			await RestService.Instance.SendRequestToMainServer<UpdatePrincipleReflectionResponse>(UpdatePrincipleReflectionRequest.Url, request);
			OnReflectionUpdated?.Invoke(principleReflectionWrapper);
		}

		/// <summary>
		/// Any exception is reported to analytics and turns into a null result; a non-null response
		/// is passed to principle.OnReflect even when its reflection is null, and OnNoteAdded fires
		/// only if OnReflect returns one.
		/// </summary>
		public async Task<PrincipleReflectionMsg> ReflectOnPrinciple(PrincipleWrapper principle, string description, bool isPublic)
		{
			try
			{
				var request = new ReflectPrincipleRequest()
				{
					principleId = principle.Id,
					description = description,
					reflectionPublic = isPublic,
					autoReflect = true
				};
				var response = await RestService.Instance.SendRequestToMainServer<ReflectPrincipleResponse>(ReflectPrincipleRequest.Url, request);
				if (response != null)
				{
					var reflection = principle.OnReflect(response.reflection);

					PrincipleReflected?.Invoke();

					VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.ReflectOnPrinciple);
					if (reflection != null)
					{
						OnNoteAdded?.Invoke(reflection);
					}

					if (response.interestUpdateResponse != null)
					{
						TaskUtil.InvokeOnMainThread(() =>
						{
							UserInterestModel.Instance.UpdateState(response.interestUpdateResponse, InterestUpdateSource.AddPrincipleNote);
						}, 1000);
					}

					return response.reflection;
				}
			}
			catch (Exception ex)
			{
				AnalyticsTracker.TrackError(ex, "Failed to reflect on principle!");
			}

			return null;
		}

		/// <summary>
		/// Builds a new flat list, so sorting leaves the observable collections unchanged.
		/// </summary>
		public List<PrincipleWrapper> GetAllPrinciples()
		{
			List<PrincipleWrapper> principles = new List<PrincipleWrapper>();
			foreach (var pl in AllMyPrincipleList)
			{
				principles.AddRange(pl.Principles);
			}

			principles.Sort(SortPrinciplesByPriority);

			return principles;
		}

		/// <summary>
		/// Orders non-mood principles before mood principles, then principles with habits before
		/// those without, then oldest first; for example, p1 with 0 habits and p2 with 3 gives 1,
		/// so p2 comes first.
		/// </summary>
		private static int SortPrinciplesByPriority(PrincipleWrapper p1, PrincipleWrapper p2)
		{
			if (p1.IsMoodPrinciple && !p2.IsMoodPrinciple)
			{
				return 1;
			}

			if (p2.IsMoodPrinciple && !p1.IsMoodPrinciple)
			{
				return -1;
			}

			if (p1.Habits.Count == 0 && p2.Habits.Count != 0)
			{
				return 1;
			}

			if (p2.Habits.Count == 0 && p1.Habits.Count != 0)
			{
				return -1;
			}

			return p1.CreatedTimestamp.CompareTo(p2.CreatedTimestamp);
		}

		public async Task CreatePrincipleList(string listName)
		{
			var request = new CreatePrincipleListRequest();
			request.name = listName;
			var res = await RestService.Instance.SendRequestToMainServer<CreatePrinciplesListResponse>(CreatePrincipleListRequest.Url, request);

			if (res != null && res.principleList != null)
			{
				var newPrincipleList = PrincipleListWrapper.GetWrapper(res.principleList);
				// Index 1 keeps the life list first and puts the newest custom list right after
				// it.
				AllMyPrincipleList.InsertSafe(1, newPrincipleList);
				this.PrincipleListAdded?.Invoke(newPrincipleList);
			}
		}

		/// <summary>
		/// The life list is never deleted; local removal happens only when the server reports
		/// success, and the list is found by Id rather than by reference.
		/// </summary>
		public async Task DeletePrinciplesList(PrincipleListWrapper principleListWrapper)
		{
			if (principleListWrapper.Type == PrincipleListWrapper.LifePrinciplesType)
			{
				return;
			}

			var request = new DeletePrinciplesListRequest();
			request.principleListId = principleListWrapper.Id;
			var res = await RestService.Instance.SendRequestToMainServer<DeletePrincipleListResponse>(DeletePrinciplesListRequest.Url, request);

			if (res != null && res.success)
			{
				var idx = this.AllMyPrincipleList.FindIndex((p) => p.Id == principleListWrapper.Id);
				if (idx >= 0)
				{
					this.AllMyPrincipleList.RemoveAt(idx);
				}

				OnDeletedList?.Invoke(principleListWrapper);
			}
		}

		public async Task GetListData(PrincipleListWrapper principleListWrapper)
		{
			var request = new GetPrinciplesListDataRequest();
			request.principleListId = principleListWrapper.Id;
			var res = await RestService.Instance.SendRequestToMainServer<GetPrinciplesListDataResponse>(GetPrinciplesListDataRequest.Url, request);
			if (res != null)
			{
				// Update keeps the existing principles if the reply's list is null or empty.
				principleListWrapper.Update(res.principleList);
			}
		}

		public async Task<PrincipleListWrapper> GetCollection(string masterCoreValue)
		{
			var request = new GetPrinciplesCollectionRequest();
			request.masterCoreValue = masterCoreValue;
			var response = await RestService.Instance.SendRequestToMainServer<GetPrinciplesCollectionResponse>(GetPrinciplesCollectionRequest.Url, request);
			if (response != null && response.principleList != null)
			{
				if (response.principleList.principles != null)
				{
					// Shuffles the message's list before wrapping, so each call yields a new
					// random order.
					response.principleList.principles.Shuffle();
				}
				return PrincipleListWrapper.GetWrapper(response.principleList);
			}

			return null;
		}

		public async Task<List<PrincipleWrapper>> GetRecommendedPrinciples()
		{
			var request = new GetRecommendedPrinciplesRequest();
			var response = await RestService.Instance.SendRequestToMainServer<GetRecommendedPrinciplesResponse>(GetRecommendedPrinciplesRequest.Url, request);
			if (response != null && response.principles != null)
			{
				// Returns null rather than an empty list when the response or its principles are
				// missing.
				return response.principles.ConvertAll(PrincipleWrapper.GetWrapper);
			}

			return null;
		}

		/// <summary>
		/// The request is not awaited; the reflection is removed from its owner right away, and
		/// that step is skipped when it has no owning principle.
		/// </summary>
		public void DeleteReflection(PrincipleReflectionWrapper principleReflectionWrapper)
		{
			var request = new DeleteReflectionRequest();
			request.reflectionId = principleReflectionWrapper.Id;
			RestService.Instance.SendRequestToMainServer<DeleteReflectionResponse>(DeleteReflectionRequest.Url, request);

			principleReflectionWrapper.PrincipleWrapper?.Reflections.Remove(principleReflectionWrapper);
			OnDeletedReflection?.Invoke(principleReflectionWrapper);
		}
		/// <summary>
		/// async void, so callers cannot await it; they learn of the result through
		/// OnQuoteAttached, which fires only when the server returns an attached quote.
		/// </summary>
		public async void AttachToPrinciple(PrincipleWrapper principleWrapper, Messages.Quote quote)
		{
			var request = new AttachToPrincipleRequest
			{
				userPrincipleId = principleWrapper.Id,
				quoteId = quote.id
			};
			var response = await RestService.Instance.SendRequestToMainServer<AttachToPrincipleResponse>(AttachToPrincipleRequest.Url, request);
			if (response != null && response.attachedQuote != null)
			{
				// GetWrapper yields an AttachedQuoteReflection when the message's reflectionType
				// is 2.
				var attachedQuote = PrincipleReflectionWrapper.GetWrapper(principleWrapper, response.attachedQuote) as AttachedQuoteReflection;
				principleWrapper.AttachedQuotes.Add(attachedQuote);
				OnQuoteAttached?.Invoke(attachedQuote);
			}
		}

		public async Task<List<Messages.Quote>> GetAttachedQUotes(PrincipleWrapper principleWrapper)
		{
			var request = new GetAttachedQuotesRequest
			{
				userPrincipleId = principleWrapper.Id
			};
			var response = await RestService.Instance.SendRequestToMainServer<GetAttachedQuotesResponse>(GetAttachedQuotesRequest.Url, request);
			// Returns raw quote messages, or null when the server gives no response.
			return response?.attachedQuotes;
		}

		/// <summary>
		/// The request is not awaited; the quote is detached locally and OnQuoteDeAttached fires at
		/// once.
		/// </summary>
		public void RemoveQuoteFromPrinciple(PrincipleWrapper principleWrapper, AttachedQuoteReflection attachedQuoteReflection)
		{
			var request = new DeleteAttachedQuoteRequest
			{
				userPrincipleId = principleWrapper.Id,
				quoteId = attachedQuoteReflection.Quote.id
			};
			RestService.Instance.SendRequestToMainServer<DeleteAttachedQuoteResponse>(DeleteAttachedQuoteRequest.Url, request);
			principleWrapper.AttachedQuotes.Remove(attachedQuoteReflection);
			OnQuoteDeAttached?.Invoke(attachedQuoteReflection);
		}
    }
}

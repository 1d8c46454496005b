/*
 * Keeps the client's habit state in step with the main server. Each create, update, score, delete
 * and note call sends a request through RestService.Instance, then changes the wrappers held by
 * the principles of PrinciplesModel.Instance and raises the matching Action field for listeners.
 * Habits are not stored here: every lookup walks the principles, so counts and searches always
 * read the current principle lists. Check-ins that cannot be applied yet wait in a private queue.
 * InitializeWithLoginResponse first clears every listener field and then replays that queue after
 * a login.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Enums;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Habits
{
	public class HabitModel
	{
		/// <summary>
		/// Preferences key for the highest habit count seen; CreateHabitInternal only ever raises
		/// the stored value, never lowers it.
		/// </summary>
		public const string MaxNumberOfHabitsEverKey = "MaxNumberOfHabitsEverKey";

		/// <summary>
		/// Single shared instance; the private constructor stops any other from being made.
		/// </summary>
		public static HabitModel Instance = new HabitModel();

		/// <summary>
		/// These listener fields are plain delegates that InitializeWithLoginResponse resets to
		/// null, so subscribers must register again after each login.
		/// </summary>
		public Action<HabitWrapper> OnHabitCreated;
		public Action<HabitWrapper> OnHabitUpdated;
		public Action<HabitWrapper> OnHabitDeleted;

		public Action<HabitNoteWrapper> OnDeletedNote;
		public Action<HabitNoteWrapper> OnAddedNote;
		public Action<HabitNoteWrapper> OnNoteUpdated;

		public Action<HabitWrapper> OnLevelUp;

		/// <summary>
		/// Check-ins waiting to be replayed. AddAutoCompleteHabitId adds one when the habit isn't
		/// loaded, and UpdateHabitScore adds one when the server returns nothing;
		/// InitializeWithLoginResponse drains the queue.
		/// </summary>
		private readonly List<ScheduleHabitComplete> autoCompleteHabitScore = new List<ScheduleHabitComplete>();

		/// <summary>
		/// Starts from today's midnight, so with no habits, or none created before today, the
		/// result is today's midnight.
		/// </summary>
		public DateTime GetOldestHabitCreationDate
		{
			get
			{
				DateTime oldest = TimeUtil.GetTodayMidnight();
				foreach (var habit in GetAllHabits())
				{
					if (habit.Created < oldest)
					{
						oldest = habit.Created;
					}
				}

				return oldest;
			}
		}
		/// <summary>
		/// Sums every principle's Habits count; CreateHabitInternal reads it after adding, so the
		/// new habit is included.
		/// </summary>
		public int NumOfHabits
		{
			get
			{
				int numOfHabits = 0;

				List<PrincipleWrapper> principleWrappers = PrinciplesModel.Instance.GetAllPrinciples();
				for (var index = 0; index < principleWrappers.Count; index++)
				{
					var myPrinciple = principleWrappers[index];
					numOfHabits += myPrinciple.Habits.Count;
				}
				return numOfHabits;
			} 
		}

		/// <summary>
		/// Chooses how GetHabitStreakHistory lowers a streak after a miss: true drops to the
		/// level's minimum, false steps down by one. It is never assigned in this class, so it
		/// keeps its default of false.
		/// </summary>
		public bool ResetStreakToLevelBase { get; private set; }
		
		private HabitModel()
		{
		}

		public void InitializeWithLoginResponse(LoginResponse loginResponse)
		{
			OnHabitCreated = null;
			OnHabitDeleted = null;
			OnHabitUpdated = null;
			OnDeletedNote = null;
			OnAddedNote = null;
			OnNoteUpdated = null;
			OnLevelUp = null;
			

			// Replays with storeAsAutoCompleteOnFail off, so a failing check-in is not queued
			// again; habits still not found are dropped by the Clear below.
			foreach (var scheduleHabitComplete in autoCompleteHabitScore)
			{
				TryToAutocompleteHabit(scheduleHabitComplete);
			}
			autoCompleteHabitScore.Clear();
		}

		/// <summary>
		/// The local wrapper is built from response.habit, not from habitWrapper; without a
		/// returned habit nothing changes locally.
		/// </summary>
		public async Task CreateHabit(PrincipleWrapper owner, HabitWrapper habitWrapper)
		{
			CreateHabitRequest request = new CreateHabitRequest
			{
				principleId = owner.Id,
				newHabit = habitWrapper.ToMsg()
			};
			CreateHabitResponse response = await RestService.Instance.SendRequestToMainServer<CreateHabitResponse>(CreateHabitRequest.Url, request);
			if (response?.habit != null)
			{
				CreateHabitInternal(owner, response.habit);
			}
			
		}

		/// <summary>
		/// Creates a principle and its first habit in one request. The principle is added and
		/// announced before the habit, so principle listeners run first; a response with no
		/// principle changes nothing, even if it carries a habit.
		/// </summary>
		public async Task CreateHabit(PrincipleListWrapper principleListWrapper, PrincipleMsg newPrinciple, HabitMsg habitMsg)
		{
			CreateHabitRequest request = new CreateHabitRequest
			{
				newPrinciple = newPrinciple,
				newHabit = habitMsg,
				principleListId = principleListWrapper.Id
			};

			CreateHabitResponse response = await RestService.Instance.SendRequestToMainServer<CreateHabitResponse>(CreateHabitRequest.Url, request);

			if (response?.newPrinciple != null)
			{
				PrincipleWrapper wrapper = PrincipleWrapper.GetWrapper(response.newPrinciple);
				principleListWrapper.Principles.Add(wrapper);
				PrinciplesModel.Instance.PrincipleAdded?.Invoke(wrapper);
				VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.AddPrinciple);
				if (response?.habit != null)
				{
					CreateHabitInternal(wrapper, response.habit);
				}
			}
		}

		/// <summary>
		/// Example: with a stored maximum of 5, a count of 6 after adding stores 6, while a count
		/// of 4 leaves 5.
		/// </summary>
		private void CreateHabitInternal(PrincipleWrapper principleWrapper, HabitMsg habitMsg)
		{
			var habitWrapper = new HabitWrapper(habitMsg);
			principleWrapper.AddHabit(habitWrapper);

			var numOfHabits = NumOfHabits;
			if (!UserPlayerPrefs.HasKey(MaxNumberOfHabitsEverKey))
			{
				UserPlayerPrefs.Add(MaxNumberOfHabitsEverKey, numOfHabits);
			}
			else
			{
				var maxNumberOfHabitsEver = UserPlayerPrefs.GetInt(MaxNumberOfHabitsEverKey);
				if (numOfHabits > maxNumberOfHabitsEver)
				{
					UserPlayerPrefs.Add(MaxNumberOfHabitsEverKey, numOfHabits);
				}
			}
			
			OnHabitCreated?.Invoke(habitWrapper);
			VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.CreateHabit);
			AnalyticsTracker.SendEvent("CreatedHabit");
		}

		/// <summary>
		/// Sends the edited copy and then copies it into the original wrapper, so existing
		/// references see the edit; the response content isn't read.
		/// </summary>
		public async Task UpdateHabit(HabitWrapper orignalHabit, HabitWrapper updatedWrapper)
		{
			var request = new UpdateHabitRequest
			{
				habitMsg = updatedWrapper.ToMsg(),
			};

			await RestService.Instance.SendRequestToMainServer<UpdateHabitResponse>(UpdateHabitRequest.Url, request);
			// Read before orignalHabit takes the new values, so it compares the old principle with
			// the new one; a habit that moved is announced through OnHabitCreated as well as
			// OnHabitUpdated.
			bool parentChanged = orignalHabit.MyPrinciple.Id != updatedWrapper.MyPrinciple.Id;

			orignalHabit.UpdateHabit(updatedWrapper);
			if (parentChanged)
			{
				OnHabitCreated?.Invoke(orignalHabit);
			}

			OnHabitUpdated?.Invoke(orignalHabit);
			AnalyticsTracker.SendEvent("HabitUpdated");
		}

		/// <summary>
		/// No filter is applied: every principle counts as eligible.
		/// </summary>
		public List<PrincipleWrapper> GetAllEligiblePrinciples()
		{
			return PrinciplesModel.Instance.GetAllPrinciples();
		}

		/// <summary>
		/// Records one check-in for date. A check-in for today raises the score locally before the
		/// request. Any other date is sent as skippedHabit, and the wrapper then takes its level,
		/// total check-ins and streak from the reply. The old streak, level and today flag are read
		/// first so later steps can detect changes.
		/// </summary>
		public async Task UpdateHabitScore(HabitWrapper habitWrapper, DateTime date, bool storeAsAutoCompleteOnFail = false)
		{
			var isSkippingHabit = TimeUtil.GetTodayMidnight() != date;
			var request = new UpdateHabitScoreRequest();
			request.skippedHabit = isSkippingHabit;

			var oldStreak = habitWrapper.CurrentStreak;
			var hadUpdateToday = habitWrapper.HadUpdateToday;
			var oldLevel = habitWrapper.Level;

			if (!request.skippedHabit)
			{
				habitWrapper.IncrementScore();
			}

			// Always one check-in per call, on either path.
			request.scoreIncrement = 1;
			request.habitId = habitWrapper.Id;
			request.date = new DateMsg
			{
				year = date.Year,
				month = date.Month,
				day = date.Day
			};

			var response = await RestService.Instance.SendRequestToMainServer<UpdateScoreHabitResponse>(UpdateHabitScoreRequest.Url, request);
			// Without storeAsAutoCompleteOnFail a null response continues for today's check-in;
			// a late one stops, as its branch reads response fields.
			if (response == null && storeAsAutoCompleteOnFail)
			{
				autoCompleteHabitScore.Add(new ScheduleHabitComplete
				{
					habitId = habitWrapper.Id,
					DateTime = date,
				});
				return;
			}
			if (response == null && isSkippingHabit)
			{
				return;
			}

			// A null response reaches this point only on today's path; below, response is read
			// either behind a null check or on the late path, which already returned on null.
			habitWrapper.MyPrinciple?.IncreaseExperience();

			VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.UpdateHabit);

			if (!request.skippedHabit)
			{
				// hadUpdateToday was read before IncrementScore, so stats count the day only on
				// the first update today.
				if (!hadUpdateToday)
				{
					StatsModel.Instance.UpdatedHabitScore(habitWrapper, date);
				}
			}
			else
			{
				// Add progress for stats on current day 
				if (habitWrapper.GetScoreForDay(date).CheckinsOnDate == 0)
				{
					StatsModel.Instance.UpdatedHabitScore(habitWrapper, date);
				}
				// Server values replace the local ones, because nothing was incremented locally
				// for a late date.
				habitWrapper.Level = response.currentLevel;
				habitWrapper.TotalCheckins = response.totalCheckins;
				habitWrapper.CompleteSkippedHabit(date, response.currentStreak);
			}

			OnHabitUpdated?.Invoke(habitWrapper);
			// Any change of Level, in either direction, raises OnLevelUp.
			if (oldLevel != habitWrapper.Level)
			{
				OnLevelUp?.Invoke(habitWrapper);
			}

			AnalyticsTracker.SendEvent("HabitUpdateScore");

			// The first completed check-in finishes the CompleteHabit tutorial step; later ones
			// post the interest update to the main thread with a delay argument of 2000.
			if (TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit))
			{
				if (response?.updateUserInterests != null)
				{
					TaskUtil.InvokeOnMainThread(() =>
						{
							UserInterestModel.Instance.UpdateState(response.updateUserInterests, InterestUpdateSource.CompleteHabit);
						}
						, 2000);
				}
			}
			else
			{
				TutorialModel.Instance.CompleteTutorialStep(TutorialStepType.CompleteHabit);
			}

			if (habitWrapper.CurrentStreak != oldStreak)
			{
				// all generated discipline streak  that are after the new date should increase the missing points
				if (isSkippingHabit)
				{
					// Example: a late check-in for three days ago gives each discipline history
					// entry dated that day or later one more point, and then the discipline cache
					// is cleared.
					List<Discipline.DisciplineDefinition.DisciplineHistoryWrapper> generatedHistoryItem = DisciplineModel.Instance.History.FindAll(h => h.Date >= date);
					foreach (Discipline.DisciplineDefinition.DisciplineHistoryWrapper historyWrapper in generatedHistoryItem)
					{
						historyWrapper.IncrementPoints();
					}
					DisciplineModel.Instance.ClearCache();
					DisciplineModel.Instance.OnStreakIncreased(habitWrapper);
				}
				else
				{
					DisciplineModel.Instance.OnStreakIncreased(habitWrapper);
				}
			}
		}

		/// <summary>
		/// Skips null principles and returns a new list, so adding to or removing from the result
		/// leaves the principles unchanged.
		/// </summary>
		public List<HabitWrapper> GetAllHabits()
		{
			var allHabits = new List<HabitWrapper>();
			List<PrincipleWrapper> principleWrappers = PrinciplesModel.Instance.GetAllPrinciples();
			for (var index = 0; index < principleWrappers.Count; index++)
			{
				var myPrinciple = principleWrappers[index];
				if (myPrinciple != null)
				{
					allHabits.AddRange(myPrinciple.Habits);
				}
			}

			return allHabits;
		}

		/// <summary>
		/// The habit is removed locally once the request completes, whatever the response holds.
		/// </summary>
		public async Task DeleteHabit(HabitWrapper habit)
		{
			var request = new DeleteHabitRequest();
			request.habitId = habit.Id;
			await RestService.Instance.SendRequestToMainServer<DeleteHabitResponse>(DeleteHabitRequest.Url, request);
			habit.MyPrinciple.Habits.Remove(habit);
			OnHabitDeleted?.Invoke(habit);
			AnalyticsTracker.SendEvent("HabitDeleted");

		}

		/// <summary>
		/// The request is started but not awaited, so the note leaves the local list and
		/// OnDeletedNote fires at once.
		/// </summary>
		public void DeleteHabitNote(HabitNoteWrapper habitNote)
		{
			DeleteHabitNoteRequest request = new DeleteHabitNoteRequest
			{
				habitNoteId = habitNote.Id,
			};

			RestService.Instance.SendRequestToMainServer<DeleteHabitNoteResponse>(DeleteHabitNoteRequest.Url, request);

			habitNote.MyHabit.Notes.Remove(habitNote);
			OnDeletedNote?.Invoke(habitNote);
		}

		public async Task AddNoteToHabit(HabitWrapper habitWrapper, string description, bool isPublic)
		{
			CreateHabitNoteRequest request = new CreateHabitNoteRequest
			{
				userHabitId = habitWrapper.Id,
				description = description,
				notePublic = isPublic
			};

			var response = await RestService.Instance.SendRequestToMainServer<CreateHabitNoteResponse>(CreateHabitNoteRequest.Url, request);

			// The note is inserted at index 0, so notes read newest first.
			if (response != null && response.newNote != null)
			{
				var NoteWrapper = HabitNoteWrapper.GetWrapper(habitWrapper, response.newNote);
				habitWrapper.Notes.InsertSafe(0, NoteWrapper);
				OnAddedNote?.Invoke(NoteWrapper);
			}
		}

		/// <summary>
		/// The wrapper is updated before the request goes out, and the request isn't awaited, so
		/// listeners see the edit straight away.
		/// </summary>
		public void UpdateHabitNote(HabitNoteWrapper habitNoteWrapper, string description, bool isPublic)
		{
			habitNoteWrapper.Update(description, isPublic);
			UpdateHabitNoteRequest request = new UpdateHabitNoteRequest
			{
				habitNoteId = habitNoteWrapper.Id,
				description = description,
				notePublic = isPublic
			};

			RestService.Instance.SendRequestToMainServer<UpdateHabitNoteResponse>(UpdateHabitNoteRequest.Url, request);
			OnNoteUpdated?.Invoke(habitNoteWrapper);
		}

		/// <summary>
		/// Returns early when there is no mood habit, or when it already has exactly this one
		/// reminder. Otherwise it edits a deep clone and passes that to UpdateHabit, which copies
		/// the clone into the original.
		/// </summary>
		public void UpdateMoodHabitReminder(TimeSpan timeSpan)
		{
			HabitWrapper moodHabit = MoodsModel.Instance.GetMoodHabitForChecking(true);

			if (moodHabit == null)
			{
				return;
			}

			ReminderTimeWrapper newReminder = new ReminderTimeWrapper(timeSpan);

			if (moodHabit.Reminders.Count == 1 && ReminderTimeWrapper.Compare(newReminder, moodHabit.Reminders[0]) == 0)
			{
				// Return as no change was made with the newly generated time span
				return;
			}

			HabitWrapper clone = moodHabit.DeepClone();
			clone.Reminders = new List<ReminderTimeWrapper> { newReminder };
			UpdateHabit(moodHabit, clone);
		}


		/// <summary>
		/// A habit found now is scored with storeAsAutoCompleteOnFail on, so a failed request
		/// queues it; a habit not found is queued for the next login.
		/// </summary>
		public void AddAutoCompleteHabitId(long habitId, DateTime dateTime)
		{
			ScheduleHabitComplete scheduleHabitComplete = new ScheduleHabitComplete
			{
				habitId = habitId, 
				DateTime = dateTime,
			};
			
			if (!TryToAutocompleteHabit(scheduleHabitComplete, true))
			{
				autoCompleteHabitScore.Add(scheduleHabitComplete);
			}
		}

		/// <summary>
		/// A true result means a score update was started, not that it succeeded.
		/// </summary>
		private bool TryToAutocompleteHabit(ScheduleHabitComplete scheduleHabitComplete, bool storeAsAutoCompleteOnFail = false)
		{
			HabitWrapper habitWrapper = GetAllHabits().Find(h => h.Id == scheduleHabitComplete.habitId);
			if (habitWrapper != null)
			{
				UpdateHabitScore(habitWrapper, scheduleHabitComplete.DateTime, storeAsAutoCompleteOnFail);
				return true;
			}

			return false;
		}
	}
}

/*
 * Client-side model of one principle built from a PrincipleMsg, holding its reflections, attached
 * quotes and habits, with rules for who may change it and when it can be reflected on again.
 * GetWrapper sorts the incoming reflections newest first and moves attached-quote reflections into
 * AttachedQuotes. It then sorts the remaining reflections with CompareByCreatedTimestamp and the
 * habits by creation time, giving each habit a back reference to this principle. Reflection timing
 * and skips both measure against principleReflectionTimeDuration from AppMechanics. Skips are
 * stored per principle id in UserPlayerPrefs. Level and progress are derived from Experience by
 * principleSettings, and each reflection adds reflectPrinciplePoints.
 */
using Newtonsoft.Json;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.LocalNotificationScheduler;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace QuoteTest.Scripts.Models.Principles
{
    public class PrincipleWrapper
    {
        /// <summary>
        /// Prefix of the per-principle skip key; for Id 42, GetSkipKey yields
        /// "PrincipleSkipped_42".
        /// </summary>
        public const string PrincipleSkipKey = "PrincipleSkipped";

        /// <summary>
        /// A Permissions value equal to this lets the owner edit and delete; any other value blocks
        /// both, even for the owner.
        /// </summary>
        private const int AllPermissionsGranted = 0;

        public long Id { get; private set; }
        public string Title { get; private set; }
        public string CoreValue { get; private set; }
        public long UserId { get; private set; }
        public long Experience { get; private set; }
        public long LastReflectedTime { get; set; }
        public long CreatedTimestamp { get; set; }
        public int Permissions { get; set; }

        public ObservableCollection<PrincipleReflectionWrapper> Reflections { get; set; }
        public ObservableCollection<AttachedQuoteReflection> AttachedQuotes { get; set; }
        public ObservableCollection<HabitWrapper> Habits { get; set; }
        /// <summary>
        /// Looked up in the core value graph on every access, so it follows changes made through
        /// UpdateCoreValue.
        /// </summary>
        public string MasterCoreValue => AppMechanics.Instance.coreValueGraphData.FindByMasterValueBySubCoreValue(CoreValue).masterCoreValue;
                
        /// <summary>
        /// True as soon as any habit is a mood habit. Habits must be non-null here, as GetWrapper
        /// ensures.
        /// </summary>
        public bool IsMoodPrinciple {
            get {
                foreach (var habit in Habits) {
                    if (habit.IsMoodHabit) {
                        return true;
                    }
                }
                return false;
            }
        }


        public void UpdateTitle(string newTitle)
        {
            Title = newTitle;
        }

        public void UpdateCoreValue(string newCoreValue)
        {
            CoreValue = newCoreValue;
        }

        /// <summary>
        /// Ownership is decided by comparing with the current user's id, so the same principle
        /// reads differently for another logged-in user.
        /// </summary>
        public bool IsMyPrinciple => UserModel.Instance.UserId == UserId;

        public bool CanDelete => IsMyPrinciple && Permissions == AllPermissionsGranted;

        public bool CanEdit => IsMyPrinciple && Permissions == AllPermissionsGranted;

        public bool CanReflect()
        {
            // Only the owner may reflect, whatever the timing.
            if (!IsMyPrinciple)
            {
                return false;
            }

            // The last reflection time and the current UTC time are both converted to local time
            // and passed through ChangeTime(0, 0, 0, 0). Reflecting is allowed once their
            // difference reaches principleReflectionTimeDuration.
            var reflectionTimestamp = TimeUtil.ToUnixTimestamp(TimeUtil.UnixTimeStampToDateTime(LastReflectedTime).ToLocalTime().ChangeTime(0, 0, 0, 0));
            var now = TimeUtil.ToUnixTimestamp(DateTime.UtcNow.ToLocalTime().ChangeTime(0, 0, 0, 0));
            var timeFromLastReflection = now - reflectionTimestamp;
            var timeDuration = AppMechanics.Instance.principleSettings.principleReflectionTimeDuration;
            return timeFromLastReflection >= timeDuration;
        }

        public int CalculateLevel()
        {
            return AppMechanics.Instance.principleSettings.CalculateLevel(Experience);
        }

        public string GetLevelString()
        {
            return CalculateLevel().ToString();
        }

        /// <summary>
        /// Both bounds are inclusive. Repeated dates are dropped within a habit but kept across
        /// habits, because the set is cleared per habit. For example, habit A with two check-ins on
        /// one day and habit B with one that day give two entries.
        /// </summary>
        public List<HabitCheckWrapper> GetMyHabitsCheckins(DateTime from, DateTime to)
        {
            var habitsData = new List<HabitCheckWrapper>();
            var alreadyCheckinDates = new HashSet<DateTime>();
            foreach (var habit in Habits)
            {
                alreadyCheckinDates.Clear();
                var habitsDataQuery = habit.Checkins.FindAll(c => c.Date >= from && c.Date <= to);
                foreach (var checkin in habitsDataQuery)
                {
                    if (alreadyCheckinDates.Contains(checkin.Date))
                    {
                        continue;
                    }
                    
                    alreadyCheckinDates.Add(checkin.Date);                    
                    habitsData.Add(checkin);
                }
            }
            return habitsData;
        }

        public float GetLevelProgress()
        {
            return (float) AppMechanics.Instance.principleSettings.GetLevelProgress(Experience);
        }

        /// <summary>
        /// A null message adds no reflection but still adds experience and sets LastReflectedTime,
        /// and null is returned.
        /// </summary>
        public PrincipleReflectionWrapper OnReflect(PrincipleReflectionMsg reflectionMsg)
        {
            PrincipleReflectionWrapper newReflection = null;
            if (reflectionMsg != null)
            {
                newReflection = PrincipleReflectionWrapper.GetWrapper(this, reflectionMsg);
                // Inserting at index 0 keeps the newest reflection first in the list.
                Reflections.InsertSafe(0, newReflection);
            }

            IncreaseExperience();
            LastReflectedTime = TimeUtil.UtcNow();

            return newReflection;
        }

        public void IncreaseExperience(){
            Experience += AppMechanics.Instance.principleSettings.reflectPrinciplePoints;
        }

        public void SetSkipped()
        {
            // Stores the current UTC time under this principle's own key, so skipping one
            // principle leaves the others unaffected.
            UserPlayerPrefs.AddLong(GetSkipKey(), TimeUtil.UtcNow());
        }

        public bool IsSkipped()
        {
           long skipTimestamp = GetSkipTimestamp();
            // Zero means no skip was ever stored for this principle.
            if (skipTimestamp == 0)
            {
                return false;
            }
                        
            // A skip lasts through its end time inclusive: with a skip at 1000 and a duration of
            // 500, the principle counts as skipped while UtcNow is at most 1500.
            long skipEndTimestamp = skipTimestamp + AppMechanics.Instance.principleSettings.principleReflectionTimeDuration;
            return skipEndTimestamp >= TimeUtil.UtcNow();
        }

        public long GetSkipTimestamp()
        {
            long skipTimestamp = 0;
            string skipKey = GetSkipKey();
            if (UserPlayerPrefs.HasKey(skipKey))
            {
                skipTimestamp = UserPlayerPrefs.GetLong(skipKey);
            }
            return skipTimestamp;
        }

        public bool HasHabitsForDay(DateTime dateTime)
        {
            var eligibleHabits = EligibleHabitsForDay(dateTime);
            return eligibleHabits > 0;
        }

        public int EligibleHabitsForDay(DateTime dateTime)
        {
            // A null or empty habit list gives zero rather than throwing.
            if (Habits.IsNullOrEmpty())
                return 0;

            int numberOfEligibleHabits = 0;
            foreach(var habit in Habits) {
              if (habit.IsEligibleForDay(dateTime))
              {
                numberOfEligibleHabits++;
              }
            }

            return numberOfEligibleHabits;
        }

        /// <summary>
        /// Orders ascending by reflection count, with null or empty lists before non-empty ones;
        /// for example, null against three reflections returns -1, and two against three returns
        /// -1.
        /// </summary>
        public static int SortByNumberOfReflections(PrincipleWrapper p1, PrincipleWrapper p2)
        {
            if (p1.Reflections.IsNullOrEmpty() && p2.Reflections.IsNullOrEmpty())
            {
                return 0;
            }
            
            if (p1.Reflections.IsNullOrEmpty() && !p2.Reflections.IsNullOrEmpty())
            {
                return -1;
            }
            
            if (!p1.Reflections.IsNullOrEmpty() && p2.Reflections.IsNullOrEmpty())
            {
                return 1;
            }
            return p1.Reflections.Count.CompareTo(p2.Reflections.Count);
        }

        public static PrincipleWrapper GetWrapper(PrincipleMsg principleMsg)
        {
            if (!principleMsg.reflections.IsNullOrEmpty())
            {
                // Sorts the message's own list in place, newest first, so the caller's
                // PrincipleMsg is reordered too.
                principleMsg.reflections.Sort((a, b) => b.createdTimestamp.CompareTo(a.createdTimestamp));
            }
            
            var principle = new PrincipleWrapper()
            {
                Id = principleMsg.id,
                Title = principleMsg.title,
                Experience = principleMsg.experience,
                CoreValue = principleMsg.coreValue,
                LastReflectedTime = principleMsg.lastReflectedTime,
                CreatedTimestamp = principleMsg.createdTimestamp,
                UserId = principleMsg.userId,
                Permissions = principleMsg.permissions
            };

            principle.Reflections = new ObservableCollection<PrincipleReflectionWrapper>();
            // AttachedQuotes must exist before the loop, which adds to it directly.
            principle.AttachedQuotes = new ObservableCollection<AttachedQuoteReflection>();
            
            var reflectionWrappers = new List<PrincipleReflectionWrapper>();
            if (principleMsg.reflections != null)
            {                
                foreach (var reflectionMsg in principleMsg.reflections)
                {
                    var newReflection = PrincipleReflectionWrapper.GetWrapper(principle, reflectionMsg);
                    // Attached-quote reflections go only to AttachedQuotes and never appear in
                    // Reflections.
                    if (newReflection is AttachedQuoteReflection attachedQuote)
                    {
                        principle.AttachedQuotes.Add(attachedQuote);
                    }
                    else
                    {
                        reflectionWrappers.Add(newReflection);
                    }
                }
            }

            reflectionWrappers.Sort(PrincipleReflectionWrapper.CompareByCreatedTimestamp);
            principle.Reflections = new ObservableCollection<PrincipleReflectionWrapper>(reflectionWrappers);

            var myHabitsWrapper = new List<HabitWrapper>();
            if (principleMsg.habits != null)
            {
                // Each habit gets MyPrinciple set at creation; with no habits in the message the
                // list stays empty rather than null.
                myHabitsWrapper = principleMsg.habits.ConvertAll(r => new HabitWrapper(r) { MyPrinciple = principle });
            }
            myHabitsWrapper.Sort(CompareHabitsByCreatedTimestamp);
            principle.Habits = new ObservableCollection<HabitWrapper>(myHabitsWrapper);

            return principle;
        }
        
        /// <summary>
        /// Appends without re-sorting, so a newly added habit sits at the end whatever its creation
        /// time, and it is linked back to this principle.
        /// </summary>
        public void AddHabit(HabitWrapper habitWrapper)
        {
            Habits.Add(habitWrapper);
            habitWrapper.MyPrinciple = this;
        }

        /// <summary>
        /// Ascending by Created, so the oldest habit comes first.
        /// </summary>
        public static int CompareHabitsByCreatedTimestamp(HabitWrapper h1, HabitWrapper h2)
        {
            return h1.Created.CompareTo(h2.Created);
        }
        
        private string GetSkipKey()
        {
            return $"{PrincipleSkipKey}_{Id.ToString()}";
        }

    }
}

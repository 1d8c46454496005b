/*
 * Defines the discipline messages exchanged with the server and the wrappers the app builds charts
 * from. Server messages carry dates as DateMsg. The two wrapper classes convert them to DateTime
 * once, at construction, so later code can compare and sort dates directly. A history request asks
 * for a date range and gets back day snapshots of points and penalty points, plus the goals in
 * that range.
 */
using System;
using System.Collections.Generic;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Models.Discipline
{
    public class DisciplineDefinition
    {
        public class FetchDisciplineHistoryRequest
        {
            /// <summary>
            /// DisciplineModel fills startDate and endDate from a period offset and today's
            /// midnight.
            /// </summary>
            public DateMsg startDate;
            public DateMsg endDate;

            public static string Url
            {
                get => "/user_discipline/history";
            }
        }

        public class FetchDisciplineHistoryResponse
        {
            public List<DisciplineHistory> history;
            public List<DisciplineGoalMsg> goalMsgs;
        }

        public class UserDiscipline
        {
            public DateMsg currentDate;
            public int disciplinePoints;
            public List<DisciplineHistory> history;
            public DisciplineGoalMsg currentGoal;
        }

        public class DisciplineHistory
        {
            public int disciplinePoints;
            public int penaltyPoints;
            public DateMsg dateSnapshot;
        }

        public class DisciplineGoalMsg
        {
            public long id;
            public int goalStart;
            public int goalEnd;
            public int lowStart;
            public int lowEnd;
            public int disciplinePointsSnapshot;
            public DateMsg startDate;
            public DateMsg endDate;
        }
        
        public class DisciplineHistoryWrapper
        {
            /// <summary>
            /// Because the setter is private, Points changes only through the constructors and
            /// IncrementPoints.
            /// </summary>
            public int Points { get; private set; }
            public int PenaltyPoints { get; private set; }
            public DateTime Date { get; }
            /// <summary>
            /// Set after construction by chart-building code to mark the first point of a past goal
            /// line.
            /// </summary>
            public bool IsCheckpoint { get; set; }

            /// <summary>
            /// Chains to the point-and-date constructor, then copies the penalty points.
            /// dateSnapshot must be non-null because ToDateTime is called on it.
            /// </summary>
            public DisciplineHistoryWrapper(DisciplineHistory history) : this(history.disciplinePoints, history.dateSnapshot.ToDateTime())
            {
                PenaltyPoints = history.penaltyPoints;
            }

            /// <summary>
            /// Leaves PenaltyPoints at 0; used for synthetic points such as interpolated goal lines
            /// and penalty series.
            /// </summary>
            public DisciplineHistoryWrapper(int points, DateTime date)
            {
                Points = points;
                Date = date;
            }

            public void IncrementPoints()
            {
                Points++;
            }
            
            /// <summary>
            /// Comparison for List.Sort that gives ascending date order. Equal dates compare as 0,
            /// and List.Sort does not keep their original order.
            /// </summary>
            public static int CompareDisciplineHistory(DisciplineHistoryWrapper d1, DisciplineHistoryWrapper d2)
            {
                return d1.Date.CompareTo(d2.Date);
            }
        }
        
        public class DisciplineGoalWrapper
        {
            public long Id { get; }
            public int GoalStart { get; }
            public int GoalEnd { get;  }
            public int LowStart { get;  }
            public int LowEnd { get;  }
            public DateTime StartDate { get;  }
            public DateTime EndDate { get; }
            public int DisciplinePointsSnapshot { get; }

            /// <summary>
            /// Copies every field and converts both dates, so startDate and endDate must be set in
            /// the message.
            /// </summary>
            public DisciplineGoalWrapper(DisciplineGoalMsg disciplineGoalMsg)
            {
                Id = disciplineGoalMsg.id;
                GoalStart = disciplineGoalMsg.goalStart;
                GoalEnd = disciplineGoalMsg.goalEnd;
                LowStart = disciplineGoalMsg.lowStart;
                LowEnd = disciplineGoalMsg.lowEnd;
                StartDate = disciplineGoalMsg.startDate.ToDateTime();
                EndDate = disciplineGoalMsg.endDate.ToDateTime();
                DisciplinePointsSnapshot = disciplineGoalMsg.disciplinePointsSnapshot;
            }
        }
    }
}

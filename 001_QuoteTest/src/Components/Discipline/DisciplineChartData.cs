/*
 * Holds the inputs for a discipline chart as public fields with no logic: history series, goal and
 * penalty target series, point-filtering flags and optional line modes.
 */
using System.Collections.Generic;
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using QuoteTest.Scripts.Models.Discipline;
using static QuoteTest.Scripts.Models.Discipline.DisciplineDefinition;

namespace QuoteTest.Components.Discipline
{
    public class DisciplineChartData
    {
        public List<DisciplineHistoryWrapper> historyWrappers = null;

        public List<DisciplineHistoryWrapper> goalTarget = null;

        public List<DisciplineHistoryWrapper> penaltyTarget = null;
        
        public bool ShowOnlyFirstAndLast = false;
        public bool ShowOnlyCheckPoints = false;

        /// <summary>
        /// Nullable, so an unset mode (the default null) stays distinct from every LineMode value.
        /// </summary>
        public LineMode? targetLineMode;
        
        public LineMode? penaltyLineMode;
    }
}

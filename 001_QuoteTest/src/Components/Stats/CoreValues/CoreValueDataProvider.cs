/*
 * Builds the check-in data for each master core value over a period that ends at today's midnight.
 * Every master value is first filled with zero-count entries for each day in the range. Values
 * tied to principles that have habits are marked as used. History is then fetched and each stat is
 * added to its value. Values that are never marked are removed, and the rest are returned, keyed
 * by master value name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Stats.CoreValues
{
    public static class CoreValueDataProvider
    {
        public static async Task<Dictionary<string, CoreValueData>> GetDataForPeriod(DisciplinePeriod disciplinePeriod, 
            DateTime? oldPossibleDate = null)
        {
            var principles = PrinciplesModel.Instance.GetAllPrinciples();
            IDictionary<string, bool> allValuesWithHits = new Dictionary<string, bool>();
            Dictionary<string,CoreValueData> allCoreValue = new Dictionary<string, CoreValueData>();
        
            var latest = TimeUtil.GetTodayMidnight();
            var earliest = DisciplineModel.GetPeriodOffset(latest, disciplinePeriod);

            // A later oldPossibleDate shortens the range, while an earlier one is ignored.
            if (oldPossibleDate.HasValue && oldPossibleDate > earliest)
            {
                earliest = oldPossibleDate.Value;
            }
        
            foreach (var masterValueName in AppMechanics.Instance.coreValueGraphData.GetAllMasterValueNames())
            {
                allCoreValue.AddOrOverwrite(masterValueName, GenerateInitial(masterValueName, earliest, latest));
                allValuesWithHits.AddOrOverwrite(masterValueName, false);
            }

            foreach (var principle in principles)
            {
                if (!principle.Habits.IsNullOrEmpty())
                {
                    var masterData = AppMechanics.Instance.coreValueGraphData.FindByMasterValueBySubCoreValue(principle.CoreValue);
                    // Marks the master value, not the principle's own sub core value, so it
                    // survives the final removal even with no check-ins.
                    allValuesWithHits.AddOrOverwrite(masterData.masterCoreValue, true);
                }
            }

            // The history for the period is fetched before the range is read from the model.
            await StatsModel.Instance.FetchHistory(disciplinePeriod);
            var stats = StatsModel.Instance.GetPeriod(earliest, latest);

            foreach (var stat in stats)
            {
                allValuesWithHits.AddOrOverwrite(stat.CoreValue, true);
                // This replaces the seeded zero entry for that date, so the total grows by exactly
                // stat.TotalScore.
                allCoreValue.GetValue(stat.CoreValue).AddStat(stat.Date, new DateStats
                {
                    Checkins = stat.TotalScore,
                    DateTime = stat.Date
                });
            }
        
            // Entries are removed from allCoreValue while allValuesWithHits is being enumerated,
            // which is allowed because the two are different collections.
            foreach (var valueAndHit in allValuesWithHits)
            {
                if (!valueAndHit.Value && allCoreValue.ContainsKey(valueAndHit.Key))
                {
                    allCoreValue.Remove(valueAndHit.Key);
                }
            }
        
            return allCoreValue;
        }
        
        private static CoreValueData GenerateInitial(string name, DateTime firstDate, DateTime lastDate)
        {
            var dateData = new CoreValueData
            {
                Name = name
            };

            // Both ends are included, so a range from three days before latest gives four entries.
            // Each entry has zero check-ins, so TotalScore starts at 0.
            for (var date = firstDate; date <= lastDate; date = date.AddDays(1))
            {
                dateData.AddStat(date, new DateStats
                {
                    DateTime = date
                });       
            }

            return dateData;
        }
    }
}

/*
 * Helpers for displaying principles and the life chart. Text-length bands pick a font size and a
 * reflect duration. The chart helpers build ChartEntry lists from principles, or from a seeded
 * random generator while the chart is locked, and color them from application resources. The
 * unlock check combines feature progression with a minimum principle count taken from AppMechanics
 * settings.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public static class PrincipleUtil
    {
        public static double GetFontSizeBasedOnText(string text)
        {

            // Null or empty text gets 15, and otherwise shorter text gets a larger size, e.g. 120
            // characters falls in the 150 band and returns 16.
            if (string.IsNullOrEmpty(text))
            { return 15; }

            if (text.Length <= 50)
            { return 30; }
            else if (text.Length <= 100)
            { return 20; }
            else if (text.Length <= 150)
            { return 16; }
            else if (text.Length <= 250)
            { return 15; }

            return 13;
        }

        public static uint GetReflectPrincipleDuration(PrincipleWrapper principleWrapper)
        {
            string text = principleWrapper.Title;

            // Uses the same length bands as GetFontSizeBasedOnText, applied to the Title, e.g. a
            // 180-character title returns 8000 and anything over 250 returns 9000.
            if (text.Length <= 50)
            { return 5000; }
            else if (text.Length <= 100)
            { return 6000; }
            else if (text.Length <= 150)
            { return 7000; }
            else if (text.Length <= 250)
            { return 8000; }

            return 9000;
        }

        public static List<ChartEntry> GetChartEntriesFromList(PrincipleListWrapper principleListWrapper)
        {
            return GetChartEntriesFromPrinciples(principleListWrapper.Principles);
        }

        public static List<ChartEntry> GetChartEntriesFromPrinciples(IList<PrincipleWrapper> principles)
        {
            var entryPrinciples = CoreValueUtils.GenerateEntryForPrinciples(principles);
            var entryColor = GetPrimaryLifeChartColor();
            // Every generated entry gets the same primary color, replacing any color it already
            // had.
            for (int i = 0; i < entryPrinciples.Count; i++)
            {
                entryPrinciples[i].Color = entryColor;
            }
            return entryPrinciples;
        }
       
        public static Color GetPrimaryLifeChartColor()
        {
            return (Color)Xamarin.Forms.Application.Current.Resources["ReflectPrimaryColor"];
        }

        public static Color GetLifeChartEntryColor(String coreValue)
        {
            var valueData = AppMechanics.Instance.coreValueGraphData.GetMasterValueData(coreValue);
            return (Color)Xamarin.Forms.Application.Current.Resources[valueData.colorKey];
        }

        public static Color GetUserInterestGraphColor()
        {
            return (Color)Xamarin.Forms.Application.Current.Resources["ReflectTertiaryColor"];
        }

        public static bool IsLifeChartUnlocked()
        {
            return IsLifeChartUnlocked(PrinciplesModel.Instance.GetAllPrinciples());
        }

        public static bool IsLifeChartUnlocked(IList<PrincipleWrapper> lifePrinciples)
        {
            // Both conditions must hold, e.g. with minPrinciplesForChart set to 3, two principles
            // keep the chart locked even when the feature is unlocked.
            return ProgressionUtil.IsFeatureUnlocked(FeatureId.LifeChart)
                && lifePrinciples.Count >= AppMechanics.Instance.lifeChartSettings.minPrinciplesForChart;
        }
        
        public static List<ChartEntry> GenerateLockedLifeChart()
        {
            var generatedChart = new List<ChartEntry>();
            var masterValueNames = AppMechanics.Instance.coreValueGraphData.GetAllMasterValueNames();
            // A fixed seed makes the locked placeholder chart identical on every call.
            var random = new Random(AppMechanics.Instance.lifeChartSettings.lifeChartLockedRandomSeed);
            for (int i = 0; i < masterValueNames.Count; i++)
            {
                var entry = new ChartEntry();
                entry.LabelText = masterValueNames[i];
                // The upper bound of Random.Next is exclusive, so values run from
                // principleMinValue to 17, and a principleMinValue above 18 throws
                // ArgumentOutOfRangeException.
                entry.Value = random.Next((int)AppMechanics.Instance.lifeChartSettings.principleMinValue, 18);
                entry.Color = PrincipleUtil.GetPrimaryLifeChartColor();
                generatedChart.Add(entry);
            }
            return generatedChart;
        }
        
        public static List<PrincipleWrapper> GetLifePrinciplesSortedByNumberOfReflections()
        {
            // Copies the list so that sorting does not reorder the model's own Principles
            // collection.
            var principlesToSort = new List<PrincipleWrapper>(PrinciplesModel.Instance.LifePrinciples.Principles);
            principlesToSort.Sort(PrincipleWrapper.SortByNumberOfReflections);
            return principlesToSort;
        }
    }
}

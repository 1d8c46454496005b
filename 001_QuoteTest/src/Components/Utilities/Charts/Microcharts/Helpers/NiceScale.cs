using System;

namespace QuoteTest.Components.Utilities.Charts.Microcharts.Helpers

{

    public static class NiceScale

    {

        /// <summary>

        /// Calculate a human friendly range, ticks spacing and minimum and maximum values from a minimum and maximum

        /// values.

        /// </summary>

        /// <remarks>

        /// <para> Based off of algorithm in "Graphics Gems" by Andrew S. Glassner, Academic Press, 1990</para>

        /// </remarks>

        public static void Calculate(double min, double max, int maxTicks, out double range, out double tickSpacing, out double niceMin, out double niceMax)

        {

            // Expects max greater than min and maxTicks above 1. Otherwise Log10 or the division
            // gets zero and the results are infinite or NaN. Example: min 0, max 95, maxTicks 5
            // gives range 100 and spacing NiceNum(25) = 20, so niceMin 0 and niceMax 100.
            range = NiceNum(max - min, false);

            tickSpacing = NiceNum(range / (maxTicks - 1), true);

            // Floor and Ceiling widen the bounds outward to whole multiples of the spacing, so the
            // data always stays inside them.
            niceMin = Math.Floor(min / tickSpacing) * tickSpacing;

            niceMax = Math.Ceiling(max / tickSpacing) * tickSpacing;

        }

        /// <summary>

        /// Calculates a nice number approximating the range.

        /// </summary>

        /// <remarks>

        /// <para>

        /// If round is true the fraction is rounded to the nearest nice value, otherwise it is rounded up.

        /// </para>

        /// </remarks>

        private static double NiceNum(double range, bool round)

        {

            // Splits the range into a power of ten and a fraction in [1, 10). For example, 25
            // gives exponent 1 and fraction 2.5.
            var exponent = Math.Floor(Math.Log10(range));

            var fraction = range / Math.Pow(10, exponent);

            double niceFraction;

            if (round)

            {

                if (fraction < 1.5)

                    niceFraction = 1;

                else if (fraction < 3)

                    niceFraction = 2;

                else if (fraction < 7)

                    niceFraction = 5;

                else

                    niceFraction = 10;

            }

            else

            {

                if (fraction <= 1)

                    niceFraction = 1;

                else if (fraction <= 2)

                    niceFraction = 2;

                else if (fraction <= 5)

                    niceFraction = 5;

                else

                    niceFraction = 10;

            }

            return niceFraction * Math.Pow(10, exponent);

        }

    }

}

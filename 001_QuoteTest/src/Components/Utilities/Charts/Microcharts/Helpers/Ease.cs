/*
 * Cubic easing for t from 0 to 1: Out returns t³ and In returns 1 + (t − 1)³.
 */
using QuoteTest.Components.Utilities.Charts.Microcharts.Abstracts;

namespace QuoteTest.Components.Utilities.Charts.Microcharts.Helpers

{
    static class Ease

    {

        public static float Out(float t) => t * t * t;



        public static float In(float t) => (t = t - 1) * t * t + 1;

    }

}

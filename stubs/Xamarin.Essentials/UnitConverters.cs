// Stand-in of Xamarin.Essentials' UnitConverters: the one conversion the app calls.
using System;

namespace Xamarin.Essentials
{
    public static class UnitConverters
    {
        public static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;
    }
}

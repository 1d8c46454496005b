/*
 * Typed get and set helpers over the current Xamarin.Forms Application.Properties dictionary.
 * Every setter goes through AddObject, which overwrites an existing key or adds a new one. Getters
 * return zero, false or default when the key is absent, and otherwise unbox the stored value with
 * an explicit cast.
 */
using System;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public class PlayerPrefsUtil
    {
        /// <summary>
        /// Private constructor, so the class is used only through its static members.
        /// </summary>
        private PlayerPrefsUtil() { }

        public static bool HasKey(string keyName)
        {
            return Xamarin.Forms.Application.Current.Properties.ContainsKey(keyName);
        }

        public static void Add(string key, int value)
        {
            AddObject(key, value);
        }

        public static void AddBool(string key, bool value)
        {
            AddObject(key, value);
        }

        public static void AddLong(string key, long value)
        {
            AddObject(key, value);
        }

        internal static long GetLong(string key)
        {
            if (HasKey(key))
            {
                // The stored value must be a boxed long, so a value stored with the int overload
                // of Add makes this cast throw InvalidCastException.
                return (long)Xamarin.Forms.Application.Current.Properties[key];
            }

            return 0L;
        }

        public static int GetInt(string key)
        {
            if (HasKey(key))
            {
                return (int)Xamarin.Forms.Application.Current.Properties[key];
            }

            return 0;
        }

        public static T GetObject<T>(string key)
        {
            if (HasKey(key))
            {
                return (T)Xamarin.Forms.Application.Current.Properties[key];
            }

            return default;
        }

        public static TimeSpan GetTimeSpan(string key)
        {
            if (HasKey(key))
            {
                return (TimeSpan)Xamarin.Forms.Application.Current.Properties[key];
            }

            return TimeSpan.Zero;
        }

        public static void AddObject(string key, object value)
        {
            // Checking first avoids the exception Add raises for a key that already exists.
            if (HasKey(key))
            {
                Xamarin.Forms.Application.Current.Properties[key] = value;
            }
            else
            {
                Xamarin.Forms.Application.Current.Properties.Add(key, value);
            }
        }

        public static bool GetBool(string key)
        {
            // A missing key reads as false, and the && skips the cast in that case.
            return HasKey(key) && (bool)Xamarin.Forms.Application.Current.Properties[key];
        }

        public static void Add(string key, TimeSpan value)
        {
            AddObject(key, value);
        }
    }
}

/*
 * Wraps PlayerPrefsUtil so that every value is read and written under the current user's key. Each
 * method forwards to the PlayerPrefsUtil method of the same name, with the key rewritten by
 * UserKey.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Utilities
{
    /// <summary>
    /// PlayerPrefsUtil with every key kept apart per user, so another account on the same device
    /// starts clean.
    /// </summary>
    public static class UserPlayerPrefs
    {
        private static string UserKey(string key)
        {
            // The id is read on every call, so values saved under one user are not found once the
            // id changes. For example, user 42 with key "score" reads and writes "42_score".
            return UserModel.Instance.UserId + "_" + key;
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefsUtil.HasKey(UserKey(key));
        }

        public static void Add(string key, int value)
        {
            PlayerPrefsUtil.Add(UserKey(key), value);
        }

        public static int GetInt(string key)
        {
            return PlayerPrefsUtil.GetInt(UserKey(key));
        }

        public static void AddLong(string key, long value)
        {
            PlayerPrefsUtil.AddLong(UserKey(key), value);
        }

        public static long GetLong(string key)
        {
            return PlayerPrefsUtil.GetLong(UserKey(key));
        }

        public static void AddObject(string key, object value)
        {
            PlayerPrefsUtil.AddObject(UserKey(key), value);
        }

        public static T GetObject<T>(string key)
        {
            return PlayerPrefsUtil.GetObject<T>(UserKey(key));
        }
    }
}

// Stand-in of the Android host: Bundle, a key/value store.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public bool ContainsKey(string key) => Values.ContainsKey(key);

        public object Get(string key) => Values.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => Values[key] = value;

        public void PutInt(string key, int value) => Values[key] = value;

        public string GetString(string key) => Get(key) as string;

        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
    }
}

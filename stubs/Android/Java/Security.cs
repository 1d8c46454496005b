// Stand-in of the Android host: Java.Security.MessageDigest and Org.Json.JSONArray.
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Java.Security
{
    public class MessageDigest : Lang.Object
    {
        readonly HashAlgorithm algorithm;
        readonly List<byte> input = new List<byte>();

        MessageDigest(HashAlgorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        /// <summary>SHA-1, the digest the app asks for ("SHA").</summary>
        public static MessageDigest GetInstance(string algorithm) => new MessageDigest(SHA1.Create());

        public void Update(byte[] bytes) => input.AddRange(bytes);

        public byte[] Digest()
        {
            var hash = algorithm.ComputeHash(input.ToArray());
            input.Clear();
            return hash;
        }
    }
}

namespace Org.Json
{
    /// <summary>A JSON array of numbers.</summary>
    public class JSONArray : Java.Lang.Object
    {
        readonly List<long> values = new List<long>();

        public JSONArray()
        {
        }

        /// <summary>
        /// Accepts only comma-separated integers, and a string, fraction or nested value throws
        /// FormatException. The org.json JSONArray parses any JSON value.
        /// </summary>
        public JSONArray(string json)
        {
            var body = json.Trim();
            if (!body.StartsWith("[") || !body.EndsWith("]"))
                throw new System.FormatException("Not a JSON array: " + json);
            foreach (var item in body.Substring(1, body.Length - 2).Split(','))
            {
                if (item.Trim().Length > 0)
                    values.Add(long.Parse(item.Trim(), System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public int Length() => values.Count;

        public int GetInt(int index) => (int)values[index];

        public JSONArray Put(int value)
        {
            values.Add(value);
            return this;
        }

        public override string ToString() => "[" + string.Join(",", values) + "]";
    }
}

/*
 * Dictionary helpers that insert or replace a value, and that read a value with a default in place
 * of KeyNotFoundException.
 */
using System.Collections.Generic;
using QuoteTest.Scripts;
using QuoteTest.Scripts.Messages.AppMechanics;
using Sharpnado.HorizontalListView.RenderedViews;
using Xamarin.CommunityToolkit.Effects;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Replaces the value when the key exists and adds it otherwise, so a key that is already
        /// present never throws.
        /// </summary>
        public static void AddOrOverwrite<K, V>(this IDictionary<K, V> dictionary, K key, V value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// A missing key yields default(T), for example 0 for int, which cannot be told apart from
        /// a stored default.
        /// </summary>
        public static T GetValue<K, T>(this IDictionary<K, T> dictionary, K key)
        {
            T value = default(T);
            dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}

/*
 * List helpers: an in-place Fisher–Yates shuffle, a random element pick, null-or-empty checks, and
 * inserts that append when the index is past the end. Each random helper creates a new Random on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class ListExtensions
    {
        public static void Shuffle<T>(this List<T> list)
        {
            var random = new Random();
            // A null list gives n=0, so nothing is shuffled and no exception is thrown.
            int n = list?.Count ?? 0;
            while (n > 1)
            {
                n--;
                // Fisher–Yates: n walks down from Count-1 to 1, and position n swaps with a random
                // k in [0, n]. With 3 items, k is drawn from 0..2 and then from 0..1.
                int k = random.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        public static T GetRandom<T>(this IList<T> list) 
        {
            var random = new Random();
            // Next(Count) returns 0..Count-1. For an empty list Next(0) returns 0, which is not
            // less than Count, so default(T) is returned below. A null list throws here.
            var randomIndex = random.Next(list.Count);
            if (randomIndex >= list.Count)
            {
                return default(T);
            }

            return list[randomIndex];
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNullOrEmpty<T>(this ObservableCollection<T> observableCollection)
        {
            return observableCollection == null || observableCollection.Count == 0;
        }

        /// <summary>
        /// Example: with 2 items and index 5, the item is appended at position 2. Index equal to
        /// Count also appends. A negative index passes the check, and Insert then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void InsertSafe<T>(this List<T> list, int index, T item)
        {
            if (list.Count > index)
            {
                list.Insert(index, item);
            }
            else
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Same fallback rules as the List overload, applied to Collection&lt;T&gt;.
        /// </summary>
        public static void InsertSafe<T>(this System.Collections.ObjectModel.Collection<T> list, int index, T item)
        {
            if (list.Count > index)
            {
                list.Insert(index, item);
            }
            else
            {
                list.Add(item);
            }
        }
    }
}

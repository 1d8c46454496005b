/*
 * Linear-search helpers for Collection<T> that return the first item, or its index, matching a
 * predicate. A null or empty collection counts as no match instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace QuoteTest.Scripts.Utilities.Extensions
{
    public static class CollectionExtensions
    {
        public static T Find<T>(this System.Collections.ObjectModel.Collection<T> list, Predicate<T> match)
        {
            if ((list == null) || (list.Count == 0))
            {
                // default(T) is null for reference types and zero-like for value types, so a miss
                // looks the same as a matching default item.
                return default(T);
            }

            for (int i = 0; i < list.Count; i++)
            {
                T itemVal = list[i];
                if (match(itemVal))
                {
                    return itemVal;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Returns -1 when nothing matches, including for a null or empty collection.
        /// </summary>
        public static int FindIndex<T>(this System.Collections.ObjectModel.Collection<T> list, Predicate<T> match)
        {
            if ((list == null) || (list.Count == 0))
            {
                return -1;
            }

            for (int i = 0; i < list.Count; i++)
            {
                T itemVal = list[i];
                if (match(itemVal))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

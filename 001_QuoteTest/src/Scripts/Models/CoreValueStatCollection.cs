/*
 * Stores stat wrappers keyed by their Date, one per exact DateTime value. Adding another wrapper
 * with the same Date goes through AddOrOverwrite, and Get returns null for a date never added.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models
{
    public class CoreValueStatCollection
    {
        private Dictionary<DateTime, CoreValueStatWrapper> allEntries = new Dictionary<DateTime, CoreValueStatWrapper>();
        
        public CoreValueStatWrapper Get(DateTime dateTime)
        {
            if (allEntries.ContainsKey(dateTime))
            {
                return allEntries[dateTime];
            }

            return null;
        }

        public void Add(CoreValueStatWrapper coreValueStatWrapper)
        {
            allEntries.AddOrOverwrite(coreValueStatWrapper.Date, coreValueStatWrapper);
        }
    }
}

/*
 * Holds a two-level graph of master core values, each owning a list of core values. It answers
 * lookups in both directions by linear scans in list order. FindByMasterValueBySubCoreValue chains
 * the core-to-master lookup with the master-to-data lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Utilities;
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class CoreValueGraphData
    {
        public List<MasterValueData> graph;
        
        public List<string> GetAllMasterValueNames()
        {
            var masterCoreValueNames = new List<string>();
            for (int i = 0; i < graph.Count; i++)
            {
                masterCoreValueNames.Add(graph[i].masterCoreValue);    
            }

            return masterCoreValueNames;
        }
        
        /// <summary>
        /// Returns the first master whose coreValues contains the value, so a core value listed
        /// under two masters maps to the earlier one; null when none contains it.
        /// </summary>
        public string GetMasterValue(string coreValue)
        {
            for (int i = 0; i < graph.Count; i++)
            {
                var masterValueData = graph[i];
                if (masterValueData.coreValues.Contains(coreValue))
                {
                    return masterValueData.masterCoreValue;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Scans the graph twice: once to find the master name, then again to fetch that master's
        /// data by name.
        /// </summary>
        public MasterValueData FindByMasterValueBySubCoreValue(string coreValue)
        {
            var mastercoreValue = GetMasterValue(coreValue);
            if (mastercoreValue == null)
            {
                return null;
            }
            
            return GetMasterValueData(mastercoreValue);
        }
        
        public MasterValueData GetMasterValueData(string masterCoreValue)
        {
            for (int i = 0; i < graph.Count; i++)
            {
                var masterValueData = graph[i];
                if (masterValueData.masterCoreValue == masterCoreValue)
                {
                    return masterValueData;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Concatenates each master's core values in graph order; duplicates across masters are
        /// kept.
        /// </summary>
        public List<string> GetAllCoreValues()
        {
            var coreValues = new List<string>();
            for (int i = 0; i < graph.Count; i++)
            {
                coreValues.AddRange(graph[i].coreValues);    
            }

            return coreValues;
        }

        public class MasterValueData
        {
            public string masterCoreValue;
            public string description;
            public List<string> coreValues;
            public string imageId;
            public string animationId;
            public string colorKey;
        }
    }
}

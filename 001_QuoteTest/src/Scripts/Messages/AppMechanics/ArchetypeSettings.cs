/*
 * Deserialized archetype list plus a separate Locked entry of the same shape; each entry names its
 * master core values.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class ArchetypeSettings
    {
        public List<ArchetypeData> Archetypes;
        public ArchetypeData Locked;
    }

    public class ArchetypeData
    {
        public string Name;
        public string ImageId;
        public List<string> MasterCoreValues;
        public string Description;
    }
}

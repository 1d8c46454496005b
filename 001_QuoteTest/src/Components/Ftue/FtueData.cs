/*
 * Holds the answers collected during the first-time user flow: username, chosen core values and
 * the top-ranked one, a principle, journey choice, habit, principle packs and whether the tutorial
 * was skipped.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QuoteTest.Components.Login.Renderers;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Components.Ftue
{
   public class FtueData
   {
      public string Username;
      public List<CoreValueRegistrationData> SelectedCoreValeus { get; set; }
      public CoreValueRegistrationData TopRankedCoreValue { get; set; }
      public PrincipleMsg Principle { get; set; }
      public JourneyChoiceData JourneyChoiceData;
      public HabitMsg HabitMsg;
      public bool SkippedTutorial;
      public List<PrinciplePackMsg> PrinciplePackMsgs;
   }
}

/*
 * Wraps a principle reflection message for the journal and links it back to the principle it
 * belongs to. The public GetWrapper picks the concrete class from the reflection type, with code 2
 * producing an AttachedQuoteReflection, and then attaches the owning principle. Timestamps are
 * turned into a DateTime lazily and cached.
 */
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Journal;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.Principles
{
	public class PrincipleReflectionWrapper: IJournalEntry
	{
		public const int ReflectionNote = 1;
		public const int AttachedQuote = 2;
		
		public long Id { get; private set; }
		public long CreatedTimestamp { get; private set; }
		public bool ReflectionPublic { get; private set; }
		public string Description { get; private set; }
		public int NumOfComments { get; private set; }
		public int Votes { get; private set; }
		public int ReflectionType { get; private set; }
		public PrincipleWrapper PrincipleWrapper { get; private set; }

		public PrincipleReflectionWrapper()
		{
		}
		
		/// <summary>
		/// Copies the message fields but not the owner; PrincipleWrapper stays null unless the
		/// public GetWrapper sets it.
		/// </summary>
		public PrincipleReflectionWrapper(PrincipleReflectionMsg reflectionMsg)
		{
			this.Id = reflectionMsg.id;
			this.ReflectionPublic = reflectionMsg.reflectionPublic;
			this.CreatedTimestamp = reflectionMsg.createdTimestamp;
			this.Description = reflectionMsg.description;
			this.NumOfComments = reflectionMsg.numOfComments;
			this.Votes = reflectionMsg.votes;
			this.ReflectionType = reflectionMsg.reflectionType;
		}

		/// <summary>
		/// Changes only local state; PrinciplesModel.UpdateReflection sends these values to the
		/// server afterwards.
		/// </summary>
		public void Update(string description, bool isPublic)
		{
			this.Description = description;
			this.ReflectionPublic = isPublic;
		}

		public static PrincipleReflectionWrapper GetWrapper(PrincipleWrapper owner, PrincipleReflectionMsg reflectionMsg)
		{
			var newReflection = GetWrapper(reflectionMsg);
			newReflection.PrincipleWrapper = owner;
			return newReflection;
		}

		/// <summary>
		/// Factory dispatch: reflectionType 2 builds the quote subclass, every other value the base
		/// class.
		/// </summary>
		private static PrincipleReflectionWrapper GetWrapper(PrincipleReflectionMsg reflectionMsg)
		{
			if (reflectionMsg.reflectionType == AttachedQuote)
			{
				return new AttachedQuoteReflection(reflectionMsg);
			}

			return new PrincipleReflectionWrapper(reflectionMsg);
		}

		/// <summary>
		/// Cache for GetTimeCreated, filled on first call; CreatedTimestamp has no public setter,
		/// so the cached value cannot go stale through this class.
		/// </summary>
		private System.DateTime? createdDateTime;
		public System.DateTime GetTimeCreated()
		{
			if (!createdDateTime.HasValue)
			{
				createdDateTime = TimeUtil.UnixTimeStampToDateTime(this.CreatedTimestamp);
			}

			return createdDateTime.Value;
		}

		/// <summary>
		/// Arguments are compared in reverse, so sorting is newest first: p1 at 100 and p2 at 200
		/// gives 200.CompareTo(100) &gt; 0, placing p2 before p1.
		/// </summary>
		public static int CompareByCreatedTimestamp(PrincipleReflectionWrapper p1, PrincipleReflectionWrapper p2)
		{
			return p2.CreatedTimestamp.CompareTo(p1.CreatedTimestamp);
		}
	}
}

/*
 * Wraps one principle list message for display and keeps it in step with the server. GetWrapper
 * copies the message fields and wraps each principle message. Update later replaces only the
 * principles, and only when the reply carries some. ImageSource, IsMine and CanDelete derive view
 * state from Type and from the shared PrinciplesModel list. The static comparers order principles
 * by Id and lists by unlock level.
 */
using System.Collections.ObjectModel;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Scripts.Models.Principles
{
	public class PrincipleListWrapper
	{
		/// <summary>
		/// Type codes as sent in the message's type field; ImageSource and HasLifeChart branch on
		/// them.
		/// </summary>
		public const int LifePrinciplesType = 1;
		public const int CustomPrincipleListType = 2;
		public const int HallOfFame = 3;

		public PrincipleListWrapper()
		{
		}

		public long Id { get; private set; }
		public int Type { get; private set; }
		public string Title { get; private set; }
		public long CreatedTimestamp { get; private set; }
		public ObservableCollection<PrincipleWrapper> Principles { get; private set; }
		public string Image { get; private set; }
		public bool HasLifeChart => Type == LifePrinciplesType || Type == HallOfFame;
		public int UnlockLevel { get; private set; }
		public bool IsPremium { get; private set; }
		/// <summary>
		/// The principle count reported by the message, kept apart from Principles.Count, since
		/// Principles may stay empty until the list's data is fetched.
		/// </summary>
		public int NumberOfPrinciplesShallowInfo { get; private set; }
		/// <summary>
		/// Reads the current user level on every access, so the value changes as the user levels up
		/// without rewrapping.
		/// </summary>
		public bool IsUnlocked => UserModel.Instance.UserLevel >= this.UnlockLevel;

		/// <summary>
		/// A null message or a null/empty principle list leaves the current Principles untouched;
		/// other fields such as Title are never refreshed here.
		/// </summary>
		public void Update(PrincipleListMsg principlListeMsg)
		{
			if (principlListeMsg == null)
			{
				return;
			}

			if (!principlListeMsg.principles.IsNullOrEmpty())
			{
				// Sorts the message's own list in place, ascending by id, before rebuilding, so
				// the collection order matches ids.
				principlListeMsg.principles.Sort((a, b) => a.id.CompareTo(b.id));
				Principles.Clear();
				for (int i = 0; i < principlListeMsg.principles.Count; i++)
				{
					var newPrinciple = PrincipleWrapper.GetWrapper(principlListeMsg.principles[i]);
					Principles.Add(newPrinciple);
				}
			}
		}

		/// <summary>
		/// Types 1 and 2 build a server image path from Image plus ".jpg", so Image "a" gives
		/// ServerAddress + "/resources/images/principles/a.jpg"; Hall of Fame and unknown types
		/// return Image unchanged.
		/// </summary>
		public string ImageSource
		{
			get
			{
				switch (Type)
				{
					case LifePrinciplesType:
					case CustomPrincipleListType:
						return RestService.ServerAddress + "/resources/images/principles/" +  Image + ".jpg";
					case HallOfFame:
						return Image;
				}

				return Image;
			}
		}

		/// <summary>
		/// Linear scan by Id over the singleton's lists, so it is true only once PrinciplesModel
		/// has loaded this list.
		/// </summary>
		public bool IsMine()
		{
			for (int i = 0; i < PrinciplesModel.Instance.AllMyPrincipleList.Count; i++)
			{
				if (PrinciplesModel.Instance.AllMyPrincipleList[i].Id == this.Id)
				{
					return true;
				}
			}

			return false;
		}

		public bool CanDelete => IsMine() && this.Type == PrincipleListWrapper.CustomPrincipleListType;

		/// <summary>
		/// principleList must not be null; a null principles field yields an empty, not null,
		/// collection.
		/// </summary>
		public static PrincipleListWrapper GetWrapper(PrincipleListMsg principleList)
		{
			return new PrincipleListWrapper
			{
				Id = principleList.id,
				Type = principleList.type,
				Title = principleList.title,
				CreatedTimestamp = principleList.createdTimestamp,
				Image = principleList.image,
				UnlockLevel = principleList.unlockLevel,
				IsPremium = principleList.premium,
				NumberOfPrinciplesShallowInfo = principleList.numberOfPrinciples,
				Principles = principleList.principles != null 
					? new ObservableCollection<PrincipleWrapper>(principleList.principles.ConvertAll(PrincipleWrapper.GetWrapper)) 
					: new ObservableCollection<PrincipleWrapper>(),
			};
		}

		public static PrincipleListWrapper GetWrapperSortedPrinciplesById(PrincipleListMsg principleList)
		{
			if (principleList.principles != null)
			{
				principleList.principles.Sort((a, b) => a.id.CompareTo(b.id));
			}

			return GetWrapper(principleList);
		}

		public static int SortByPrinciplesLid(PrincipleWrapper p1, PrincipleWrapper p2)
		{
			return p1.Id.CompareTo(p2.Id);
		}
		
		public static int SortByUnlockLevel(PrincipleListWrapper p1, PrincipleListWrapper p2)
		{
			return p1.UnlockLevel.CompareTo(p2.UnlockLevel);
		}
    }
}

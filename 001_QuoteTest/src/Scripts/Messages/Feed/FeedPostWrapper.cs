 /*
  * Wraps a feed post received from the server (FeedPostMsg) in a client-side object. GetWrapper
  * copies the message fields across, wraps any principle or principle list in their own wrappers,
  * and turns the single integer vote flag into the Upvoted and Downvoted booleans. IsMine compares
  * the owner with the signed-in user from UserModel, and CanEdit allows edits to the user's own
  * posts only within the edit window set in AppMechanics feed settings. NumComments is updated
  * locally through OnCommentAdded, and GetShareUrlText builds a share link from the configured
  * base URL and a hash of the post id.
  */
 using System;
 using QuoteTest.Scripts.Messages.Habits;
 using QuoteTest.Scripts.Models;
 using QuoteTest.Scripts.Models.Principles;
 using QuoteTest.Scripts.Utilities;
 using QuoteTest.Scripts.Utilities.Share;
 
 namespace QuoteTest.Scripts.Messages.Feed
 {
     public class FeedPostWrapper
     {
         public long Id;
         /// <summary>
         /// Post kind, one of the POST_* constants below (1 quote, 2 principle reflection, 3
         /// principle list, 4 discussion, 5 habit note).
         /// </summary>
         public int PostType;
 
         public string ReflectionText;
 
         public int NumVotes;
         public int NumComments;
 
         public User owner;
 
         public Quote quote;
 
         public PrincipleWrapper PrincipleWrapper;
 
         public PrincipleListWrapper PrincipleList;
         public HabitMsg HabitMsg;
 
         public bool IsMine
         {
             get
             {
                 // A post with no owner never counts as the current user's.
                 return owner != null && owner.id == UserModel.Instance.UserId;
             }
         }
 
         public bool CanEdit
         {
             get
             {
                 // For the user's own post, SubmittedTimestamp is treated as milliseconds, to
                 // match the TotalMilliseconds offset. For example, with a 24-hour window, editing
                 // stays allowed while now is at most SubmittedTimestamp + 86,400,000.
                 if (IsMine)
                 {
                     var now = TimeUtil.UtcNow();
                     return SubmittedTimestamp +
                            TimeSpan.FromHours(AppMechanics.AppMechanics.Instance.feedSettings.editWindowInHours)
                                .TotalMilliseconds >= now;
                 }
 
                 return false;
             }
         }
 
         /// <summary>
         /// Values of FeedPostMsg.voteFlag that GetWrapper maps to Upvoted and Downvoted.
         /// </summary>
         public const int VoteUpFlag = 2;
         public const int VoteDownFlag = 3;
 
         public bool Upvoted, Downvoted;
         public long UserPrincipleReflectionId;
         public long SubmittedTimestamp;
         public bool IsPinned;
         public string PostTitle;
 
         public const int POST_QUOTE = 1;
         public const int POST_PRINCIPLE_REFLECTION = 2;
         public const int POST_PRINCIPLE_LIST = 3;
         public const int POST_DISCUSSION = 4;
         public const int POST_HABIT_NOTE = 5;
 
         /// <summary>
         /// Adjusts only the local count, so the UI can reflect a new comment without refetching
         /// the post.
         /// </summary>
         public void OnCommentAdded()
         {
             NumComments += 1;
         }
 
         /// <summary>
         /// The principle and principle list are wrapped only when present and otherwise stay null.
         /// A voteFlag of 2 sets Upvoted, 3 sets Downvoted, and any other value leaves both false.
         /// Quote, owner and HabitMsg are assigned directly, so the wrapper refers to the same
         /// objects as the message.
         /// </summary>
         public static FeedPostWrapper GetWrapper(FeedPostMsg feedPostMsg)
         {
             return new FeedPostWrapper()
             {
                 Id = feedPostMsg.id,
                 owner = feedPostMsg.userMsg,
                 PostType = feedPostMsg.postType,
                 ReflectionText = feedPostMsg.ReflectionText,
                 SubmittedTimestamp = feedPostMsg.submittedTimestamp,
                 NumVotes = feedPostMsg.numVotes,
                 NumComments = feedPostMsg.numComments,
                 quote = feedPostMsg.quote,
                 PrincipleWrapper = feedPostMsg.principle != null
                     ? PrincipleWrapper.GetWrapper(feedPostMsg.principle)
                     : null,
                 PrincipleList = feedPostMsg.principleList != null
                     ? PrincipleListWrapper.GetWrapper(feedPostMsg.principleList)
                     : null,
                 Upvoted = feedPostMsg.voteFlag == VoteUpFlag,
                 Downvoted = feedPostMsg.voteFlag == VoteDownFlag,
                 UserPrincipleReflectionId = feedPostMsg.userPrincipleReflectionId,
                 IsPinned = feedPostMsg.pinned,
                 PostTitle = feedPostMsg.postTitle,
                 HabitMsg = feedPostMsg.HabitMsg,
             };
         }
 
         /// <summary>
         /// Appends the hashed post id to the FeedPostShareUrl from the dynamic settings, so the
         /// raw numeric id does not appear in the link.
         /// </summary>
         public string GetShareUrlText()
         {
             return SettingsModel.Instance.DynamicSettings.FeedPostShareUrl +
                    ShareService.ConvertIdToHash(Id);
         }
     }
 
     /// <summary>
     /// Wire shape of a feed post as received from the server; GetWrapper is the only code shown
     /// that reads it.
     /// </summary>
     public class FeedPostMsg
     {
         public long id;
         public int postType;
         public int numVotes;
         public int numComments;
 
         public string ReflectionText;
 
         public Messages.Principles.PrincipleMsg principle;
 
         public Messages.Principles.PrincipleListMsg principleList;
         public Quote quote;
 
         public int voteFlag;
 
         public User userMsg;
 
         public long userPrincipleReflectionId;
 
         public long submittedTimestamp;
 
         public bool pinned;
 
         public string postTitle;
 
         public Messages.Habits.HabitMsg HabitMsg;
     }
 }

 /*
  * Request and response shapes for the feed endpoints: fetching a page of posts, voting on a post,
  * and creating quote and principle-list posts. Each request type exposes its endpoint path as a
  * static Url, which is a property and so is not an instance field of the request body.
  */
 using System.Collections.Generic;
 
 namespace QuoteTest.Scripts.Messages.Feed
 {
     public class GetFeedPostsRequest
     {
         public int type;
         public int offset;
         public bool acceptHabitNotes;
         public static string Url => "/feed/get_posts";
     }
 
     public class GetFeedPostsResponse
     {
         /// <summary>
         /// Posts for the requested page, in the message form that FeedPostWrapper.GetWrapper
         /// converts.
         /// </summary>
         public List<FeedPostMsg> postMsgs;
 
         public int feedPageSize;
     }
 
     public class VoteOnPostRequest
     {
         public long postId;
         public int voteFlag;
         public static string Url => "/feed/vote";
     }
 
     public class VoteOnPostResponse
     {
         /// <summary>
         /// Starts as true, so it stays true unless the received data sets it otherwise.
         /// </summary>
         public bool status = true;
     }
 
     public class CreateQuotePostRequest
     {
         public long quoteId;
         public string reflectionText;
 
         public static string Url => "/feed/create/quote";
     }
 
     public class CreateQuotePostResponse
     {
         public FeedPostMsg feedPostMsg;
     }
 
     public class CreatePrincipleListFeedPostRequest
     {
         public long userPrincipleListId;

         public static string Url => "/feed/create/principle_list";
     }
 }

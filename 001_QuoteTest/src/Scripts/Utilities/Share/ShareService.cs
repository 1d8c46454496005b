/*
 * Wraps a platform share implementation from DependencyService and converts numeric item ids to
 * and from shareable text tokens. The share calls resolve the implementation once and cache it in
 * a static field. They report any exception to AnalyticsTracker instead of throwing.
 * ConvertIdToHash and ParseShareItemId must agree on one layout: two random letters, then the
 * Base64 form of the offset id, then thirteen random letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Share
{
    public class ShareService
    {
        const int StartRandomCharacters = 2;
        const int EndRandomCharacters = 13;
        
        /// <summary>
        /// Offset added to the id before encoding and subtracted after decoding, so both directions
        /// must use the same value.
        /// </summary>
        const long PlaylistIdDiff = 138919892020;

        /// <summary>
        /// Holds only the 26 uppercase letters A to Z, which are used to pad tokens.
        /// </summary>
        private static List<string> alphabethsAndNumbers = Enumerable.Range('A', 'Z' - 'A' + 1)
            .Select(num => ((char)num).ToString()).ToList();

        static IShareService shareService = null;

        private ShareService() { }
        
        static IShareService GetShareService()
        {
            if (shareService == null)
            {
                shareService = DependencyService.Get<IShareService>();
            }

            return shareService;
        }

        public static void ShareText(string text)
        {
            try
            {
                GetShareService().ShareText(text);
            }
            catch (Exception ex)
            {
                AnalyticsTracker.TrackError(ex);
            }
        }


        public static async Task ShareImage(ImageSource image, string text = null)
        {
            try
            {
                await GetShareService().ShareImage(image, text);
            }
            catch (Exception ex)
            {
                AnalyticsTracker.TrackError(ex);
            }
        }

        public static string ConvertIdToHash(long itemId)
        {
            var startRandomText = GetRandomTextSequence(StartRandomCharacters);
            // A long is 8 bytes, so its Base64 text is always 12 characters ending in one '='.
            // This makes every token 27 characters long.
            var idText = Convert.ToBase64String(BitConverter.GetBytes(itemId + PlaylistIdDiff));
            var endRandomText = GetRandomTextSequence(EndRandomCharacters);
            return startRandomText + idText + endRandomText;
        }

        static string GetRandomTextSequence(int length)
        {
            var result = "";
            for (int i = 0; i < length; i++)
            {
                result += alphabethsAndNumbers.GetRandom();
            }

            return result;
        }

        public static long ParseShareItemId(string sharedItemId)
        {
            if (string.IsNullOrEmpty(sharedItemId))
            {
                return -1;
            }

            string id = sharedItemId;
            if (id.Length < StartRandomCharacters)
            {
                return -1;
            }
                    
            id = id.Substring(StartRandomCharacters);
                    
            if (id.Length < EndRandomCharacters)
            {
                return -1;
            }
                    
            // Strips the padding by position only, so the random letters are never checked. For
            // example, a 27-character token leaves its 12 middle characters.
            id = id.Substring(0, id.Length - EndRandomCharacters);
                    
            // Text that is not valid Base64, or that decodes to fewer than 8 bytes, makes this
            // throw, unlike the short-input cases above, which return -1.
            var decodedId = BitConverter.ToInt64(Convert.FromBase64String(id), 0);
            return decodedId - PlaylistIdDiff;
        }
    }
}

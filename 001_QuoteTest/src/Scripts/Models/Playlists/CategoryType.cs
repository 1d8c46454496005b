/*
 * Numbers the six playlist category kinds from 1 to 6.
 */
namespace QuoteTest.Scripts.Models.Playlists
{
    public enum CategoryType
    {
        Topic = 1,
        Books = 2,
        YouMayLike = 3,
        Community = 4,
        Recent = 5,
        Author = 6,
    }
}

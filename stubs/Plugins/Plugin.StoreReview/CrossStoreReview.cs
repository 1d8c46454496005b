// Stand-in for Plugin.StoreReview: the code only imports the namespace.
namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
    }
}

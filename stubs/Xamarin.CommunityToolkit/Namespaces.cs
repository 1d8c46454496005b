// Stand-in of the Xamarin.CommunityToolkit namespaces the app imports without using anything from them: one empty type keeps each import valid.
namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
    }
}

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ElementExtensions
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public static class CommandFactory
    {
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class WeakEventManagerExtensions
    {
    }
}

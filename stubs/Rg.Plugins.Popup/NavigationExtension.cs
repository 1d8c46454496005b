// Stand-in of Rg.Plugins.Popup.Extensions: the app imports the namespace and calls nothing from it.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}

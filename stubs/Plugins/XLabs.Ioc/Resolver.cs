// Stand-in for XLabs.Ioc: resolves through the Forms DependencyService, where the Android head registers its services.
using Xamarin.Forms;

namespace XLabs.Ioc
{
    public static class Resolver
    {
        public static T Resolve<T>() where T : class => DependencyService.Get<T>();
    }
}

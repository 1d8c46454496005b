// Stand-in for Xamarin.Essentials Permissions: every permission is granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public class StorageRead
        {
        }

        public class StorageWrite
        {
        }

        /// <summary>
        /// Always Granted here; Xamarin.Essentials asks the platform.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : new() =>
            Task.FromResult(PermissionStatus.Granted);
    }

    public enum PermissionStatus
    {
        Granted
    }
}

// The stand-in device's Essentials: Permissions. The stand-in device grants every permission.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class BasePlatformPermission : BasePermission
        {
            public override Task<PermissionStatus> RequestAsync()
            {
                // This stub grants every request at once, with no prompt. Essentials on Android
                // asks the user, and the answer can be Denied.
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class StorageRead : BasePlatformPermission
        {
        }
    }
}

// Stand-in for the Plugin.Permissions package on the stand-in device: the device grants what is
// asked, remembers it, and prints each check and request.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera,
        Microphone,
        Photos
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        readonly HashSet<Permission> granted = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (granted)
            {
                var status = granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Unknown;
                Console.WriteLine("[permissions] " + permission + " checked: " + status);
                return Task.FromResult(status);
            }
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            lock (granted)
            {
                foreach (var permission in permissions)
                {
                    Console.WriteLine("[permissions] " + permission + " requested: granted");
                    granted.Add(permission);
                    result[permission] = PermissionStatus.Granted;
                }
            }
            return Task.FromResult(result);
        }
    }
}

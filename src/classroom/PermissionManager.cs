/*
 * Checks photo and camera permissions, plus microphone on Android, and requests each one that is
 * not yet granted, one after another.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace classroom
{
    public class PermissionManager
    {
        public PermissionManager()
        {
        }

        /// <summary>
        /// Being async void, it cannot be awaited: it returns to the caller at the first pending
        /// check and finishes later.
        /// </summary>
        public async static void GetPermissions()
        {
            var permissions = new List<Permission>{
                Permission.Photos,
                Permission.Camera
            };

            if (Device.RuntimePlatform == "Android")
            {
                permissions.Add(Permission.Microphone);
            }

            // Any exception ends the remaining checks and is discarded here.
            try
            {
                foreach (var p in permissions)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(p);
                    if (status != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(p);
                    }
                }
            }
            catch (Exception)
            {
               
            }
        }
    }
}

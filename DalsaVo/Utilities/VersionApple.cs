/*
 * Runs the same startup version check against the iOS endpoint. A null response lets the user
 * continue or exit. A higher required version differs from the Android path: it shows a single OK
 * alert with no store link and then ends the process.
 */
using DalsaVo.Services;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Utilities
{
    public class VersionApple
    {
        public static async void Init()
        {
            VersionTracking.Track();

            string currentVersion = VersionTracking.CurrentVersion;
            string currentBuild = VersionTracking.CurrentBuild;

            var data = await VersionAppleService.HttpVersionAppleAsync();

            if (data == null)
            {
                var confirm = await Shell.Current.DisplayAlert("Error", $"Version Check Failed for {Device.RuntimePlatform}. Continue at your own risk!", "Continue", "Exit");

                if (!confirm)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                string versionName = data.GetValue("versionName").ToString(); //REQUIRED version
                string versionBuild = data.GetValue("versionBuild").ToString(); //REQUIRED versionBuild

                Version v1 = Version.Parse(versionName);
                Version v2 = Version.Parse(currentVersion);

                var r = v1.CompareTo(v2);

                if (r > 0)
                {
                    // The await returns once the alert is dismissed, and the process is killed
                    // with no other choice.
                    await Shell.Current.DisplayAlert("Update Available", "Please update application to continue!", "OK");

                    Process.GetCurrentProcess().Kill();
                }
            }
        }
    }
}

/*
 * Checks at startup on Android whether the server requires a newer app version than the installed
 * one. A null response means the check failed, and the user picks Continue or Exit. When the
 * required version is higher, only Update or Exit are offered, and both end the process, Update
 * after asking the browser to open the store page. Equal or lower required versions return without
 * any prompt.
 */
using DalsaVo.Services;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Utilities
{
    public class VersionAndroid
    {
        public static async void Init()
        {
            VersionTracking.Track();

            string currentVersion = VersionTracking.CurrentVersion;
            string currentBuild = VersionTracking.CurrentBuild;

            var data = await VersionAndroidService.HttpVersionAndroidAsync();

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

                // Both strings must be dotted numbers with two to four parts, as Version.Parse
                // requires.
                Version v1 = Version.Parse(versionName);
                Version v2 = Version.Parse(currentVersion);

                // Positive only when the required version is higher: required 1.3 against
                // installed 1.2.9 compares minor 3 with 2 and gives 1, forcing the update.
                var r = v1.CompareTo(v2);

                if(r > 0)
                {
                    var confirm = await Shell.Current.DisplayAlert("Update Available", "Please update application to continue!", "Update", "Exit");

                    if (confirm)
                    {
                        // Awaited first, so the browser is asked to open before the process is
                        // killed.
                        await OpenAppInStore();

                        Process.GetCurrentProcess().Kill();
                    }
                    else
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Opens this package's Play Store page in an external browser, with a market: link as the
        /// fallback; the task ends once the browser has been asked to open.
        /// </summary>
        public static async Task OpenAppInStore()
        {
            string AppPackageName = AppInfo.PackageName;

            try
            {
                // If the https link throws, the market: link is tried; an exception from that
                // second attempt reaches the caller.
                await Browser.OpenAsync("https://play.google.com/store/apps/details?id=" + AppPackageName, BrowserLaunchMode.External);
            }
            catch (Exception)
            {
                await Browser.OpenAsync("market://details?id=" + AppPackageName, BrowserLaunchMode.External);
            }
        }
    }
}

// Stand-in for the phone's device APIs (Xamarin.Essentials): only the members that DalsaVo calls.
// Preferences live in memory; Browser and Email print what the phone would open. The installed
// version, build and package name are settings: DALSAVO_APP_VERSION, DALSAVO_APP_BUILD and
// DALSAVO_PACKAGE_NAME.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (values)
            {
                // As on a phone, a null value removes the key.
                if (value == null) values.Remove(key); else values[key] = value;
            }
        }

        public static void Remove(string key)
        {
            lock (values) values.Remove(key);
        }

        /// <summary>
        /// A new phone (the phone stand-in's start) has no preferences.
        /// </summary>
        public static void Clear()
        {
            lock (values) values.Clear();
        }
    }

    public static class VersionTracking
    {
        public static void Track()
        {
        }

        public static string CurrentVersion => Environment.GetEnvironmentVariable("DALSAVO_APP_VERSION") ?? "1.0.2";

        public static string CurrentBuild => Environment.GetEnvironmentVariable("DALSAVO_APP_BUILD") ?? "1";
    }

    public static class AppInfo
    {
        public static string PackageName => Environment.GetEnvironmentVariable("DALSAVO_PACKAGE_NAME") ?? "com.example.dalsavo";
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("[browser] opens " + uri + " (" + launchMode + ")");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[mail] composes to " + string.Join(", ", message.To ?? new List<string>()) +
                "\n[mail] subject: " + message.Subject + "\n[mail] body:\n" + message.Body);
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}

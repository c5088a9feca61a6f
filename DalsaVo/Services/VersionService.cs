using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    /// <summary>
    /// Shared by the two platform checks: the required version's body (versionName,
    /// versionBuild), or null when the check could not be made or was refused.
    /// </summary>
    public static class VersionService
    {
        public static async Task<JObject> HttpVersionAsync(string url)
        {
            try
            {
                JObject jsonObject = JObject.Parse(await ServiceHttp.GetAsync(Utilities.Helper.BaseUrlNode + url));
                string status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
                return status.ToUpper().Equals("OK") ? jsonObject.GetValue("body") as JObject : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class VersionAndroidService
    {
        public static Task<JObject> HttpVersionAndroidAsync() => VersionService.HttpVersionAsync(Utilities.Helper.UrlVersionAndroid);
    }

    public static class VersionAppleService
    {
        public static Task<JObject> HttpVersionAppleAsync() => VersionService.HttpVersionAsync(Utilities.Helper.UrlVersionApple);
    }
}

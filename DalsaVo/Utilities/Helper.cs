/*
 * Holds the server bases, the relative endpoint paths joined to them, and two shared routines: one
 * that always throws and one that looks up an office code in a cached list. The base properties
 * read the environment on every access, so a changed setting is seen the next time a base is used.
 * The paths all start with '/', matching bases that end without a slash; those ending in '/' take
 * a further segment after them.
 */
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;

namespace DalsaVo.Utilities
{
    public static class Helper
    {
        public const string APIKey = "YOUR_API_KEY";
        public const string BaseURL = "https://portal.agency.example";
        public const string PaymentURL = "https://payment.agency.example";

        /// <summary>
        /// The bearer token is the APIKey constant itself, not a value obtained at login.
        /// </summary>
        public static string BearerToken => APIKey;

        // The setting DALSAVO_SERVER (or DALSAVO_PAYMENT_SERVER) points a base at another server,
        // such as the stand-in on this machine; unset, the bases stay on BaseURL and PaymentURL.
        public static string BaseUrlNode => (Environment.GetEnvironmentVariable("DALSAVO_SERVER") ?? BaseURL) + "/node";
        /// <summary>
        /// Unlike BaseUrlNode, no path segment is appended to the payment base.
        /// </summary>
        public static string BaseTalratecPayment => Environment.GetEnvironmentVariable("DALSAVO_PAYMENT_SERVER") ?? PaymentURL;

        public const string UrlAccountLogin = "/mobile/account/login";
        public const string UrlAccountRegister = "/mobile/account/register";
        public const string UrlAccountUpdatePassword = "/mobile/account/password";
        public const string UrlAccountDelete = "/mobile/account/delete";
        public const string UrlCukaiList = "/mobile/cukai/list/";
        public const string UrlCukaiDetail = "/mobile/cukai/detail/";
        public const string UrlCukaiAdd = "/mobile/cukai/add";
        public const string UrlCukaiRemove = "/mobile/cukai/remove";
        public const string UrlSearchCheck = "/mobile/search/check/";
        public const string UrlSearchCharge = "/mobile/search/charge/";
        public const string UrlSearchDraft = "/mobile/search/draft";
        public const string UrlSearchRecord = "/mobile/search/";
        public const string UrlUtilAccountType = "/mobile/util/account-type";
        public const string UrlUtilCheckRep = "/mobile/util/rep/";
        public const string UrlUtilOperation = "/mobile/util/operation";
        public const string UrlUtilDaerahSubmission = "/mobile/util/daerah/submission";
        public const string UrlUtilDaerahPrivateSearch = "/mobile/util/daerah/private-search";
        public const string UrlUtilDaerahOfficialSearch = "/mobile/util/daerah/official-search";
        public const string UrlUtilPejabat = "/mobile/util/pejabat/";
        public const string UrlUtilUrusan = "/mobile/util/urusan/";
        public const string UrlUtilPeguam = "/mobile/util/peguam/";
        public const string UrlUtilMukim = "/mobile/util/mukim/";
        public const string UrlNews = "/mobile/news";
        public const string UrlNewsFull = "/mobile/news/";
        public const string UrlPerserahan = "/mobile/perserahan";
        public const string UrlVersionAndroid = "/mobile/version/android";
        public const string UrlVersionApple = "/mobile/version/ios";

        /// <summary>
        /// Always throws, so a call never returns normally; the fixed message carries no detail of
        /// the response that caused it.
        /// </summary>
        public static void ContactAdmin()
        {
            throw new Exception("Received invalid reponse from server, please contact Administrator!");
        }
        /// <summary>
        /// Parses the JSON array stored under the PejabatList preference and returns the kodPejabat
        /// of the entry whose kod equals PejabatKod, or '-' when none does. An unset preference
        /// parses as an empty array and gives '-'. The match is ordinal and case-sensitive, and the
        /// loop does not stop early, so with duplicate kod values the last entry wins. Example:
        /// [{kod:"01",kodPejabat:"A1"}] with "01" returns "A1", with "02" returns "-".
        /// </summary>
        public static string GetKodPejabat(string PejabatKod)
        {
            var kodPejabat = "-";
            var jsonPejabatList = JArray.Parse(Preferences.Get("PejabatList", "[]"));
            foreach (JObject pejabat in jsonPejabatList)
            {
                if (pejabat.GetValue("kod").ToString().Equals(PejabatKod))
                {
                    kodPejabat = pejabat.GetValue("kodPejabat").ToString();
                }
            }
            return kodPejabat;
        }
    }
}

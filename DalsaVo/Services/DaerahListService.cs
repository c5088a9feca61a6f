/*
 * Loads Daerah entries from one of five endpoint variants into the static Items list and filters
 * such lists by text. RefreshDataAsync picks the URL from dataCategory and replaces Items with a
 * new list. It fills the list from body.daerahs only when status is OK and message is SUCCESS,
 * ignoring case. Otherwise it shows an alert through Shell.Current and returns the empty list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Services
{
    public static class DaerahListService
    {
        public static List<string> Items { get; private set; }

        public static async Task<List<string>> RefreshDataAsync(int dataCategory, string repCode)
        {
            Items = new List<string>();

            // Read JSON

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // Category 1, and any value outside 1 to 5, keeps this submission URL. Categories 3
            // and 5 append "/rep/" and repCode to the private and official search paths, so
            // category 3 with repCode "R1" gives UrlUtilDaerahPrivateSearch + "/rep/R1".
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahSubmission;
            if (dataCategory == 1)
            {
                url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahSubmission;
            } if (dataCategory == 2)
            {
                url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahPrivateSearch;
            }
            if (dataCategory == 3)
            {
                url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahPrivateSearch + "/rep/" + repCode;
            }
            if (dataCategory == 4)
            {
                url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahOfficialSearch;
            }
            if (dataCategory == 5)
            {
                url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahOfficialSearch + "/rep/" + repCode;
            }

            var responseAPI = await client.GetAsync(url);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            // There is no "{" guard here, so a non-JSON reply throws before the status check.
            JObject jsonObject = JObject.Parse(resultAPI);

            // A missing key becomes "N/A", which never equals OK or SUCCESS and so leads to the
            // alert.
            string status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
            string message = jsonObject.GetValue("message") == null ? "N/A" : jsonObject.GetValue("message").ToString();

            if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
            {
                JObject body = (JObject)jsonObject.GetValue("body");

                foreach (JObject data in (JArray)body.GetValue("daerahs"))
                {
                    // Each entry is formatted as "kod - perihal", the same format as the
                    // account-type list.
                    Items.Add(string.Format("{0} - {1}", data.GetValue("kod"), data.GetValue("perihal")));
                }
            }
            else
            {
                await Shell.Current.DisplayAlert("Info", "Load Daerah Data Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
            }

            return Items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> daerahList)
        {
            // A null query returns the full list. The query and the items are both lowered using
            // the invariant culture.
            var normalizedQuery = queryString?.ToLowerInvariant() ?? "";

            // An empty query also matches every item, since Contains with an empty string is true.
            return daerahList.Where(f => f.ToLowerInvariant().Contains(normalizedQuery))
                .ToList();
        }
    }
}

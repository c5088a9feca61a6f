/*
 * Fetches code and description pairs over HTTP into a static list and filters lists by substring.
 * RefreshDataAsync picks the URL from the category, sends a GET with a bearer token, checks the
 * JSON status and message, and then either fills Items with "kod - perihal" strings or shows an
 * alert. GetSearchResults never reads Items. It filters whatever list it is given.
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
    /// <summary>
    /// Loads the title type list. The category-to-URL mapping matches DaerahListService, with the
    /// same district endpoints.
    /// </summary>
    public static class JenisHakmilikListService
    {
        /// <summary>
        /// Items is null until the first refresh, and only RefreshDataAsync can replace it.
        /// </summary>
        public static List<string> Items { get; private set; }

        public static async Task<List<string>> RefreshDataAsync(int dataCategory, string repCode)
        {
            // Because Items is cleared first, an exception from the request or the parse leaves it
            // empty.
            Items = new List<string>();

            // Read JSON

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // These URLs are the district endpoints. Only the array read below, jenisHakmiliks,
            // differs from DaerahListService.
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilDaerahSubmission;
            // Any category outside 1 to 5, such as 0 or 6, keeps the submission URL set above. A
            // null repCode with category 3 or 5 gives a URL ending in "/rep/".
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

            // The HTTP status code is never checked, so an error response is judged only by its
            // JSON fields.
            var responseAPI = await client.GetAsync(url);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            // A body that is not a JSON object, such as an HTML page or a JSON array, throws here
            // before the alert branch.
            JObject jsonObject = JObject.Parse(resultAPI);

            string status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
            string message = jsonObject.GetValue("message") == null ? "N/A" : jsonObject.GetValue("message").ToString();

            // The compare ignores case, so "ok" and "Success" pass.
            if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
            {
                JObject body = (JObject)jsonObject.GetValue("body");

                // If the response lacks jenisHakmiliks, the cast gives null and the foreach
                // throws.
                foreach (JObject data in (JArray)body.GetValue("jenisHakmiliks"))
                {
                    // A missing kod or perihal formats as empty text. For example, a missing kod
                    // gives " - Geran".
                    Items.Add(string.Format("{0} - {1}", data.GetValue("kod"), data.GetValue("perihal")));
                }
            }
            else
            {
                // The method waits for the alert to be dismissed and then returns the empty Items.
                await Shell.Current.DisplayAlert("Info", "Load Jenis Hakmilik Data Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
            }

            return Items;
        }

        /// <summary>
        /// The query "geran" matches "GM - Geran Mukim" in any case, and a null list throws.
        /// </summary>
        public static List<string> GetSearchResults(string queryString, List<string> daerahList)
        {
            // A null or empty query keeps every entry.
            var normalizedQuery = queryString?.ToLowerInvariant() ?? "";

            return daerahList.Where(f => f.ToLowerInvariant().Contains(normalizedQuery))
                .ToList();
        }
    }
}

using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Services
{
    /// <summary>
    /// The common code of the pejabat, urusan, peguam and mukim lists, which follow
    /// DaerahListService: the same category-to-URL choice, the same reply and the same
    /// "kod - perihal" entries.
    /// </summary>
    public static class ListService
    {
        /// <summary>
        /// dataCategory 1 is the submission list, 2 and 3 the private search, 4 and 5 the
        /// official search; 3 and 5 are scoped to repCode. Any other value keeps the submission
        /// list.
        /// </summary>
        public static string CategoryUrl(string listUrl, int dataCategory, string repCode)
        {
            string url = Utilities.Helper.BaseUrlNode + listUrl + "submission";
            if (dataCategory == 2 || dataCategory == 3)
            {
                url = Utilities.Helper.BaseUrlNode + listUrl + "private-search";
            }
            if (dataCategory == 4 || dataCategory == 5)
            {
                url = Utilities.Helper.BaseUrlNode + listUrl + "official-search";
            }
            if (dataCategory == 3 || dataCategory == 5)
            {
                url = url + "/rep/" + repCode;
            }
            return url;
        }

        /// <summary>
        /// Fills items with the entries of body[arrayName] and returns that raw array; a failed
        /// reply shows the server's status and message and gives an empty array.
        /// </summary>
        public static async Task<JArray> LoadAsync(string url, string arrayName, string label, List<string> items)
        {
            JObject jsonObject = JObject.Parse(await ServiceHttp.GetAsync(url));

            string status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
            string message = jsonObject.GetValue("message") == null ? "N/A" : jsonObject.GetValue("message").ToString();

            if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
            {
                JArray array = (JArray)((JObject)jsonObject.GetValue("body")).GetValue(arrayName);
                foreach (JObject data in array)
                {
                    items.Add(string.Format("{0} - {1}", data.GetValue("kod"), data.GetValue("perihal")));
                }
                return array;
            }

            await Shell.Current.DisplayAlert("Info", "Load " + label + " Data Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
            return new JArray();
        }

        public static List<string> GetSearchResults(string queryString, List<string> list)
        {
            var normalizedQuery = queryString?.ToLowerInvariant() ?? "";

            return list.Where(f => f.ToLowerInvariant().Contains(normalizedQuery))
                .ToList();
        }
    }

    public static class PejabatListService
    {
        /// <summary>
        /// Also keeps the raw offices under "PejabatList", where Helper.GetKodPejabat finds each
        /// office's kodPejabat.
        /// </summary>
        public static async Task<List<string>> RefreshDataAsync(int dataCategory, string repCode)
        {
            var items = new List<string>();
            JArray pejabats = await ListService.LoadAsync(ListService.CategoryUrl(Utilities.Helper.UrlUtilPejabat, dataCategory, repCode), "pejabats", "Pejabat", items);
            Preferences.Set("PejabatList", pejabats.ToString());
            return items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> pejabatList) => ListService.GetSearchResults(queryString, pejabatList);
    }

    public static class UrusanListService
    {
        public static async Task<List<string>> RefreshDataAsync(int dataCategory, string repCode)
        {
            var items = new List<string>();
            await ListService.LoadAsync(ListService.CategoryUrl(Utilities.Helper.UrlUtilUrusan, dataCategory, repCode), "urusans", "Urusan", items);
            return items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> urusanList) => ListService.GetSearchResults(queryString, urusanList);
    }

    public static class PeguamListService
    {
        public static async Task<List<string>> RefreshDataAsync(int dataCategory, string repCode)
        {
            var items = new List<string>();
            await ListService.LoadAsync(ListService.CategoryUrl(Utilities.Helper.UrlUtilPeguam, dataCategory, repCode), "peguams", "Peguam", items);
            return items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> peguamList) => ListService.GetSearchResults(queryString, peguamList);
    }

    public static class MukimListService
    {
        /// <summary>
        /// The mukims of the district held in "SelectedDaerah", by its code before the first '-'.
        /// </summary>
        public static async Task<List<string>> RefreshDataAsync()
        {
            var items = new List<string>();
            string daerahKod = Preferences.Get("SelectedDaerah", "").Split(new[] { '-' }, 2)[0].Trim();
            await ListService.LoadAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilMukim + daerahKod, "mukims", "Mukim", items);
            return items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> mukimList) => ListService.GetSearchResults(queryString, mukimList);
    }
}

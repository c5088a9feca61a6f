/*
 * Loads the account-type choices from the API into the static Items list and filters such lists by
 * text. RefreshDataAsync replaces Items with a new list on each call and fills it only when the
 * reply reports status OK and message SUCCESS, ignoring case. Otherwise it shows an alert through
 * Shell.Current and returns the empty list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Services
{
    public class AccountTypeListService
    {
        public static List<string> Items { get; private set; }

        public static async Task<List<string>> RefreshDataAsync()
        {
            Items = new List<string>();

            // Read JSON

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilAccountType);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            // Parsed without a "{" guard, so a non-JSON reply throws here before any alert is
            // shown.
            JObject jsonObject = JObject.Parse(resultAPI);

            String status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
            String message = jsonObject.GetValue("message") == null ? "N/A" : jsonObject.GetValue("message").ToString();

            if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
            {
                JObject body = (JObject)jsonObject.GetValue("body");

                foreach (JObject data in (JArray)body.GetValue("akaunPeranans"))
                {
                    // Each entry reads "kod - perihal", so kod "01" and perihal "X" give "01 - X".
                    // A missing body or akaunPeranans array makes this loop throw.
                    Items.Add(string.Format("{0} - {1}", data.GetValue("kod"), data.GetValue("perihal")));
                }
            }
            else
            {
                await Shell.Current.DisplayAlert("Info", "Load Account Type Data Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
            }

            return Items;
        }

        public static List<string> GetSearchResults(string queryString, List<string> pejabatList)
        {
            // A null query matches every item, and matching is a case-insensitive substring test.
            var normalizedQuery = queryString?.ToLowerInvariant() ?? "";

            return pejabatList.Where(f => f.ToLowerInvariant().Contains(normalizedQuery))
                .ToList();
        }
    }
}

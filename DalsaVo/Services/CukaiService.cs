/*
 * Lists, looks up, adds and removes the saved account entries for the current user. The user id is
 * read from Xamarin.Essentials Preferences under "UserId", with "NA" when nothing is stored, and
 * is sent in the URL or the body. Every method parses the reply with JObject.Parse without a
 * guard. An empty or non-JSON body therefore throws a JsonReaderException to the caller, and
 * ContactAdmin is not called here.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DalsaVo.Services
{
    public class CukaiService
    {
        public static async Task<JObject> HttpCukaiAsync()
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // With no stored UserId, the literal "NA" is appended to UrlCukaiList and the request
            // still goes out.
            string UserId = Preferences.Get("UserId", "NA");

            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlCukaiList + UserId);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            // Task.FromResult only wraps the parsed object; a parse failure throws before it is
            // reached.
            return await Task.FromResult(JObject.Parse(resultAPI));
        }

        public static async Task<JObject> HttpSearchAsync(string NoAkaun)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // NoAkaun is appended directly to UrlCukaiDetail, and no stored user id is involved in
            // this lookup.
            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlCukaiDetail + NoAkaun);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            return await Task.FromResult(JObject.Parse(resultAPI));
        }

        public static async Task<JObject> HttpAddAsync(string NamaAkaun, string NoAkaun)
        {
            string UserId = Preferences.Get("UserId", "NA");

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // Adds an entry keyed by searchHmAkaun, with searchNickName as its nickname, tied to
            // userId.
            var content = new StringContent(new JObject()
            {
                { "searchNickName", NamaAkaun },
                { "searchHmAkaun", NoAkaun },
                { "userId", UserId },
            }.ToString(), System.Text.Encoding.UTF8, "application/json");
            var responseAPI = await client.PostAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlCukaiAdd, content);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            return await Task.FromResult(JObject.Parse(resultAPI));
        }

        public static async Task<JObject> HttpRemoveAsync(string PgnhmNo)
        {
            string UserId = Preferences.Get("UserId", "NA");

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // Removal sends the account number under the same searchHmAkaun key used when adding,
            // plus userId; no nickname is sent.
            var content = new StringContent(new JObject()
            {
                { "searchHmAkaun", PgnhmNo },
                { "userId", UserId },
            }.ToString(), System.Text.Encoding.UTF8, "application/json");
            var responseAPI = await client.PostAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlCukaiRemove, content);
            string resultAPI = await responseAPI.Content.ReadAsStringAsync();

            return await Task.FromResult(JObject.Parse(resultAPI));
        }
    }
}

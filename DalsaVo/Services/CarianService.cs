/*
 * Sends three search-and-order requests: a status check, a charge lookup and an order draft post.
 * Each builds its own HttpClient with the Helper bearer token. Each returns the parsed reply, or
 * an empty JObject after calling Utilities.Helper.ContactAdmin when the body is empty or does not
 * begin with "{". HttpCreateOrderAsync posts to Helper.BaseTalratecPayment instead of BaseUrlNode.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DalsaVo.Services
{
    public class CarianService
    {
        public static async Task<JObject> HttpStatusAsync(string PejabatKod, string UrusanKod, string NoPgnhm)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // The path is UrlSearchCheck + PejabatKod + "/" + NoPgnhm, so "P1" and "123" give
            // UrlSearchCheck + "P1/123".
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlSearchCheck + PejabatKod + "/" + NoPgnhm;

            var responseAPI = await client.GetAsync(url);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            JObject jsonObject = new JObject();

            if (resultAPI.Length > 0 && resultAPI.StartsWith("{"))
            {
                jsonObject = JObject.Parse(resultAPI);
            }
            else
            {
                Utilities.Helper.ContactAdmin();
            }

            return await Task.FromResult(jsonObject);
        }

        public static async Task<JObject> HttpChargeAsync(string PejabatKod, string UrusanKod, string NoPgnhm)
        {
            // Converts PejabatKod through Helper.GetKodPejabat; the converted value, not the raw
            // argument, goes into the URL.
            string kodPejabat = Utilities.Helper.GetKodPejabat(PejabatKod);

            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // The last two segments are the constants 1 and 1, so kodPejabat "K" and UrusanKod "U"
            // give UrlSearchCharge + "K/U/1/1".
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlSearchCharge + kodPejabat + "/" + UrusanKod + "/" + 1 + "/" + 1;

            var responseAPI = await client.GetAsync(url);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            JObject jsonObject = new JObject();

            if (resultAPI.Length > 0 && resultAPI.StartsWith("{"))
            {
                jsonObject = JObject.Parse(resultAPI);
            }
            else
            {
                Utilities.Helper.ContactAdmin();
            }

            return await Task.FromResult(jsonObject);
        }

        /// <summary>
        /// Posts the caller-built JObject unchanged as the request body, so its shape is set
        /// entirely by the caller.
        /// </summary>
        public static async Task<JObject> HttpCreateOrderAsync(JObject jsonObject)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            string json = jsonObject.ToString();
            string url = Utilities.Helper.BaseTalratecPayment + Utilities.Helper.UrlSearchDraft;
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            var responseAPI = await client.PostAsync(url, content);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            JObject jsonOut = new JObject();

            // There is no length test here, but an empty body still fails StartsWith and takes the
            // ContactAdmin branch.
            if (resultAPI.StartsWith("{"))
            {
                jsonOut = JObject.Parse(resultAPI);
            }
            else
            {
                Utilities.Helper.ContactAdmin();
            }

            return await Task.FromResult(jsonOut);
        }
    }
}

using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    /// <summary>
    /// The request code that the services added beside the first ones share: each call builds its
    /// own HttpClient carrying the shared bearer token, as the other services do.
    /// </summary>
    public static class ServiceHttp
    {
        static HttpClient CreateClient()
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            return client;
        }

        public static async Task<string> GetAsync(string url)
        {
            var responseAPI = await CreateClient().GetAsync(url);
            return await responseAPI.Content.ReadAsStringAsync();
        }

        public static async Task<string> PostAsync(string url, JObject json)
        {
            var content = new StringContent(json.ToString(), System.Text.Encoding.UTF8, "application/json");
            var responseAPI = await CreateClient().PostAsync(url, content);
            return await responseAPI.Content.ReadAsStringAsync();
        }
    }
}

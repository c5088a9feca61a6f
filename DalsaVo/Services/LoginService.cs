/*
 * Posts the email and password as JSON to BaseUrlNode + UrlAccountLogin with the Helper bearer
 * token and returns the parsed reply. A body not starting with "{" calls
 * Utilities.Helper.ContactAdmin and yields an empty JObject. Callers must therefore check the
 * returned keys rather than rely on an exception, and the HTTP status code is not examined.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    public static class LoginService
    {
        public static async Task<JObject> HttpLoginAsync(string Email, string Password)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            var content = new StringContent(new JObject()
            {
                { "email", Email },
                { "password", Password },
            }.ToString(), System.Text.Encoding.UTF8, "application/json");

            var responseAPI = await client.PostAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlAccountLogin, content);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            JObject jsonObject = new JObject();

            if (resultAPI.StartsWith("{"))
            {
                jsonObject = JObject.Parse(resultAPI);
            }
            else
            {
                Utilities.Helper.ContactAdmin();
            }

            return await Task.FromResult(jsonObject);
        }
    }
}

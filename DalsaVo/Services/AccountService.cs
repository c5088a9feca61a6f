/*
 * Wraps the account and utility endpoints of a remote JSON API, with one static method per call.
 * Each method creates its own HttpClient and sets a Bearer header from
 * Utilities.Helper.BearerToken. It then sends a GET or a UTF-8 JSON POST to Helper.BaseUrlNode
 * joined with an endpoint path, and reads the reply as text. A reply starting with "{" is parsed
 * into the returned JObject; anything else calls Utilities.Helper.ContactAdmin and returns an
 * empty JObject, so callers get a non-null object either way and must check for the keys they
 * need. The HTTP status code is not inspected, so only the body decides the outcome.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    public class AccountService
    {
        /// <summary>
        /// Fetches the operation-hour data with a parameterless GET. A body that starts with "{"
        /// but is not valid JSON makes JObject.Parse throw a JsonReaderException, and a failed
        /// request makes GetAsync throw; neither is caught here.
        /// </summary>
        public static async Task<JObject> HttpOperationHourAsync()
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilOperation);
            String resultAPI = await responseAPI.Content.ReadAsStringAsync();

            // Starts as an empty object so the non-JSON branch still returns something callers can
            // query; key lookups on it yield null rather than throwing.
            JObject jsonObject = new JObject();

            // Only the first character is tested, so a body with whitespace before the opening
            // brace takes the ContactAdmin branch.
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

        public static async Task<JObject> HttpRepAsync(string NRIC)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // The NRIC argument is appended directly after UrlUtilCheckRep with no separator
            // inserted, so any slash must already be part of that path.
            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlUtilCheckRep + NRIC);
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

        public static async Task<JObject> HttpRegisterAsync(string RepCode, string Name, string Email, string PhoneNo, string NRIC, string AccountType, string Address1, string Address2, string Address3, string Address4, string Postcode, string City, string State, string Password)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // Builds the registration body with one JSON key per parameter, for example PhoneNo to
            // "phone", NRIC to "ic" and AccountType to "type".
            var content = new StringContent(new JObject()
            {
                { "repCode", RepCode },
                { "name", Name },
                { "email", Email },
                { "phone", PhoneNo },
                { "ic", NRIC },
                { "type", AccountType },
                { "address1", Address1 },
                { "address2", Address2 },
                { "address3", Address3 },
                { "address4", Address4 },
                { "postcode", Postcode },
                { "city", City },
                { "state", State },
                { "password", Password },
            }.ToString(), System.Text.Encoding.UTF8, "application/json");

            var responseAPI = await client.PostAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlAccountRegister, content);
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

        /// <summary>
        /// Sends the email with the current, new and confirmation passwords under snake_case keys;
        /// this method does not compare NewPassword with ConfirmNewPassword itself.
        /// </summary>
        public static async Task<JObject> HttpChangePasswordAsync(string Email, string CurrentPassword, string NewPassword, string ConfirmNewPassword)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            string json = new JObject()
            {
                { "email", Email },
                { "old_password", CurrentPassword },
                { "new_password", NewPassword },
                { "confirm_new_password", ConfirmNewPassword },
            }.ToString();
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlAccountUpdatePassword;
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            var responseAPI = await client.PostAsync(url, content);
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

        public static async Task<JObject> HttpDeleteAsync(string Email, string Password)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // The single Password argument is sent under both "password" and "confirm_password",
            // so the two fields are always equal in requests built here.
            string json = new JObject()
            {
                { "email", Email },
                { "password", Password },
                { "confirm_password", Password },
            }.ToString();
            string url = Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlAccountDelete;
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            var responseAPI = await client.PostAsync(url, content);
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

        public static async Task<JObject> HttpOrderListAsync(string OrderType, string AccountId)
        {
            HttpClient client = new HttpClient();
            var authHeaderValue = new AuthenticationHeaderValue("Bearer", Utilities.Helper.BearerToken);
            client.DefaultRequestHeaders.Authorization = authHeaderValue;

            // Builds the path from UrlSearchRecord, the order type and the account id; for
            // example, OrderType "A" and AccountId "7" give BaseUrlNode + UrlSearchRecord +
            // "A/record/7".
            var responseAPI = await client.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlSearchRecord + OrderType + "/record/" + AccountId);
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

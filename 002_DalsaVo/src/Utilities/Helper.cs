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
        /// Always throws. It is used to abort when the server reply has an unexpected shape.
        /// </summary>
        public static void ContactAdmin()
        {
            throw new Exception("Received invalid reponse from server, please contact Administrator!");
        }
        /// <summary>
        /// Maps kod to kodPejabat using the list stored in Preferences. Returns "-" when the list
        /// is missing or nothing matches. If several entries match, the last one wins.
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

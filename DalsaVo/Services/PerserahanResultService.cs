using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    public static class PerserahanResultService
    {
        /// <summary>
        /// The submission number holds "/", so the three values go in a JSON body rather than in
        /// the path.
        /// </summary>
        public static async Task<JObject> HttpPerserahanAsync(string Pejabat, string Urusan, string NoPerserahan)
        {
            return JObject.Parse(await ServiceHttp.PostAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlPerserahan, new JObject()
            {
                { "pejabat", Pejabat },
                { "urusan", Urusan },
                { "noPerserahan", NoPerserahan },
            }));
        }
    }
}

using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    public static class NewsFullService
    {
        /// <summary>
        /// One article, unwrapped, with its lowercase "br_" keys.
        /// </summary>
        public static async Task<JObject> HttpNewsFullAsync(string BrId)
        {
            return JObject.Parse(await ServiceHttp.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlNewsFull + BrId));
        }
    }
}

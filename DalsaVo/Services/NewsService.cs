using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace DalsaVo.Services
{
    public static class NewsService
    {
        /// <summary>
        /// The news list comes unwrapped, as a plain array of news objects.
        /// </summary>
        public static async Task<JArray> HttpNewsAsync()
        {
            return JArray.Parse(await ServiceHttp.GetAsync(Utilities.Helper.BaseUrlNode + Utilities.Helper.UrlNews));
        }
    }
}

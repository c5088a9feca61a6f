/*
 * Loads a single news entry by id from NewsFullService when constructed and exposes its id, title,
 * content and image URL for binding.
 */
using System;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalsaVo.Services;

namespace DalsaVo.ViewModels
{
    public class NewsFullViewModel : BaseViewModel
    {
        private string brId;
        private string brTitle;
        private string brContent;
        private string thumbnailUrl;

        public NewsFullViewModel(string brId)
        {
            BrId = brId;
            // GetNews is async void and not awaited, so the constructor returns at once and the
            // fields fill in later through property notifications.
            GetNews();
        }

        public string BrId
        {
            get => brId;
            set => SetProperty(ref brId, value);
        }

        public string BrTitle
        {
            get => brTitle;
            set => SetProperty(ref brTitle, value);
        }

        public string BrContent
        {
            get => brContent;
            set => SetProperty(ref brContent, value);
        }

        public string ThumbnailUrl
        {
            get => thumbnailUrl;
            set => SetProperty(ref thumbnailUrl, value);
        }

        private async void GetNews()
        {
            try
            {
                // Reads the brId field, which the BrId assignment in the constructor has already
                // set.
                JObject apiJsonReq = await NewsFullService.HttpNewsFullAsync(this.brId);

                // This response uses br_-prefixed keys rather than the BR_ keys of the news list;
                // a missing br_ID replaces the id passed in with "NA".
                this.BrId = (apiJsonReq.GetValue("br_ID") == null) ? "NA" : apiJsonReq.GetValue("br_ID").ToString();
                this.BrTitle = (apiJsonReq.GetValue("br_TITLE") == null) ? "N/A" : apiJsonReq.GetValue("br_TITLE").ToString();
                this.BrContent = (apiJsonReq.GetValue("br_CONTENT") == null) ? "N/A" : apiJsonReq.GetValue("br_CONTENT").ToString();
                // Same base path as the list thumbnails but ending in "/images".
                this.ThumbnailUrl = "https://e.landoffice.example/node/mobile/news/" + ((apiJsonReq.GetValue("br_ID") == null) ? "NA" : apiJsonReq.GetValue("br_ID").ToString()) + "/images";


            }
            catch (Exception ex)
            {
                // On failure only an alert appears; properties not yet assigned keep their earlier
                // values.
                string exResp = "GetNews Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exResp, "OK");
            }

        }

    }

}

/*
 * Shows a payment site in a WebView, either right away from a URL built from a name, email and
 * pgnhm, or, for a draft JObject, after an order is created and its id is put into the URL. The
 * string constructors set the WebView source at once, while the draft constructor only stores the
 * draft and sets IsCarian. OnAppearing then starts CarianPayment once, guarded by HasStarted. The
 * two navigation handlers swap a loading indicator and the WebView while pages load.
 */
using DalsaVo.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {
        #region Local Var
        /// <summary>
        /// Set only by the draft constructor and sent by CarianPayment on first appearance.
        /// </summary>
        JObject draft;
        bool IsCarian;
        bool HasStarted;
        #endregion

        #region View Intialization
        public PaymentPage(string pgnhm)
        {
            InitializeComponent();
            IsCarian = false;
            string Fullname = Preferences.Get("UserFullname", "NA");
            string Email = Preferences.Get("UserEmail", "NA");
            // Each segment is URL-encoded so spaces or slashes in a name or email stay inside one
            // path segment; missing preferences become "NA".
            string url = "https://payment.quitrent.example/quit-rent/payment/mobile/" + HttpUtility.UrlEncode(Fullname) + "/" + HttpUtility.UrlEncode(Email) + "/" + HttpUtility.UrlEncode(pgnhm);
            webView.Source = new UrlWebViewSource { Url = url };
        }

        public PaymentPage(string fullname, string email, string pgnhm)
        {
            InitializeComponent();
            IsCarian = false;
            // Same URL as the first constructor, but the caller supplies name and email instead of
            // Preferences.
            string Fullname = HttpUtility.UrlEncode(fullname);
            string Email = HttpUtility.UrlEncode(email);
            string url = "https://payment.quitrent.example/quit-rent/payment/mobile/" + Fullname + "/" + Email + "/" + HttpUtility.UrlEncode(pgnhm);
            webView.Source = new UrlWebViewSource { Url = url };
        }

        public PaymentPage(JObject Draft)
        {
            InitializeComponent();
            IsCarian = true;
            draft = Draft;
        }
        #endregion

        #region View Appearing
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only the first appearance starts the payment; returning to this page keeps it as it
            // was, with no second order.
            if (HasStarted)
            {
                return;
            }
            HasStarted = true;
            // webviewNavigated undoes this once a page finishes loading.
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
            if (IsCarian)
            {
                CarianPayment();
            }
        }
        #endregion


        private async void CarianPayment()
        {
            string order_id = "NA";
            try
            {
                JObject ja = await CarianService.HttpCreateOrderAsync(draft);
                // A missing status or message becomes "N/A", so the check below fails and the
                // alert shows "N/A".
                string ResponseStatus = ja.GetValue("status") == null ? "N/A" : ja.GetValue("status").ToString();
                string ResponseMessage = ja.GetValue("message") == null ? "N/A" : ja.GetValue("message").ToString();

                // ToUpper makes the match case-insensitive, so status "ok" with message "Success"
                // passes.
                if (ResponseStatus.ToUpper().Equals("OK") && ResponseMessage.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)ja.GetValue("body");
                    // Without skht_order_id, order_id stays "NA" and the loaded URL ends in "NA".
                    order_id = body.GetValue("skht_order_id") == null ? "NA" : body.GetValue("skht_order_id").ToString();

                    string url = "https://payment.quitrent.example/search/payment/" + order_id;
                    webView.Source = new UrlWebViewSource { Url = url };
                }
                else
                {
                    await DisplayAlert("Info", "Create Order Failed!\nStatus: " + ResponseStatus + "\nMessage: " + ResponseMessage, "OK");
                    await Navigation.PopAsync();
                }

            }
            catch (Exception ex)
            {
                // Failures from the call or from parsing are reported, then the page is popped.
                await DisplayAlert("Exception", "Create Order Exception: " + ex.Message, "OK");
                await Navigation.PopAsync();
            }
        }

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Runs on each navigation start, including links inside the payment site.
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            pageLoading.IsVisible = false;
            webView.IsVisible = true;
        }
    }
}

/*
 * Shows a payment web page, taking one of two paths depending on which constructor built the page.
 * Given a URL, it waits one second and then loads that URL in a new WebView. Given a JObject
 * draft, it first creates an order through CarianService and builds the payment URL from the
 * returned order id. Both paths replace the page's Content with the web view, and a failed or
 * throwing order creation shows an alert and pops the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DalsaVo.Services;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPageBasic : ContentPage
    {
        /// <summary>
        /// The string constructor sets only paymentURL and the JObject constructor sets only draft,
        /// so the field the other path uses stays null.
        /// </summary>
        JObject draft;
        bool IsCarian;
        bool HasStarted;
        string paymentURL;

        public PaymentPageBasic(string PaymentURL)
        {
            InitializeComponent();
            IsCarian = false;
            paymentURL = PaymentURL;
        }

        public PaymentPageBasic(JObject Draft)
        {
            InitializeComponent();
            IsCarian = true;
            draft = Draft;
        }

        /// <summary>
        /// Only the first appearance starts the chosen payment flow, so returning to this page
        /// creates no new order and keeps its web view.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (HasStarted)
            {
                return;
            }
            HasStarted = true;

            if(IsCarian)
            {
                CarianPayment();
            }
            else
            {
                CukaiPayment();
            }
        }

        async void CukaiPayment()
        {
            // Until this delay ends, the page shows the content loaded by InitializeComponent.
            await System.Threading.Tasks.Task.Delay(1000);

            WebView theWebView = new WebView();
            theWebView.Source = paymentURL;
            theWebView.Navigating += webviewNavigating;
            theWebView.Navigated += webviewNavigated;

            this.Content = theWebView;
        }

        async void CarianPayment()
        {
            string order_id = "NA";

            try
            {
                JObject resultJO = await CarianService.HttpCreateOrderAsync(draft);
                // A missing status or message becomes "N/A", which never passes the check below,
                // so such a reply counts as failed.
                string status = resultJO.GetValue("status") == null ? "N/A" : resultJO.GetValue("status").ToString();
                string message = resultJO.GetValue("message") == null ? "N/A" : resultJO.GetValue("message").ToString();

                // ToUpper makes the check ignore case, so "ok" with "Success" passes.
                if(status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    //extract skht_order_id from body

                    JObject bodyJO = (JObject)resultJO.GetValue("body");
                    // A missing body makes the cast yield null, so the GetValue call here throws
                    // and the catch shows the exception alert.
                    order_id = bodyJO.GetValue("skht_order_id") == null ? "NA" : bodyJO.GetValue("skht_order_id").ToString();

                    // This local hides the paymentURL field, which stays null on this path.
                    string paymentURL = "https://payment.landoffice.example/search/payment/" + order_id;
                    WebView theWebView = new WebView();
                    theWebView.Source = paymentURL;
                    theWebView.Navigating += webviewNavigating;
                    theWebView.Navigated += webviewNavigated;

                    this.Content = theWebView;
                }
                else
                {
                    await DisplayAlert("Info", "Create Order Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                    await Navigation.PopAsync();
                }
            }
            catch(Exception ex)
            {
                await DisplayAlert("Exception", "Create Order Exception: " + ex.Message, "OK");
                await Navigation.PopAsync();
            }
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
        }
    }
}

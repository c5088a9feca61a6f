/*
 * Shows a registration web page in a Xamarin.Forms page, keeping the web view hidden behind a
 * loading indicator while a page loads and showing it once loading finishes.
 */
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class RegisterWebView : ContentPage
    {
        public RegisterWebView()
        {
            InitializeComponent();
            
            webView.Source = "https://e.landoffice.example/register/mobile";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance resets to the loading state, so the web view stays hidden until a
            // navigation completes.
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e){
            // Each new navigation hides the web view again until webviewNavigated runs.
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e){
            // The web view is shown whatever the navigation result, since e.Result is not checked.
            pageLoading.IsVisible = false;
            webView.IsVisible = true;
        }
    }
}

/*
 * Shows a quit-rent bill for one identifier in an embedded web view, with a toolbar action that
 * opens a downloadable version in the system browser. A loading indicator replaces the web view
 * while pages load.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillPage : ContentPage
    {
        public BillPage(string NoPgnhm)
        {
            InitializeComponent();
            // Stores the identifier on the download item so the click handler can read it back
            // from the sender.
            downloadPDF.BindingContext = NoPgnhm;
            webView.Source = "https://landoffice.example/node/mobile/bill/quit-rent/" + NoPgnhm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Starts hidden behind the indicator; webviewNavigated reverses this once a load
            // finishes.
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            pageLoading.IsVisible = true;
            webView.IsVisible = false;
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            pageLoading.IsVisible = false;
            webView.IsVisible = true;
        }

        async void DownloadToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // Reads the identifier set in the constructor; it is appended to the URL without
            // encoding.
            var NoPgnhm = (sender as ToolbarItem).BindingContext as string;
           await Browser.OpenAsync("https://landoffice.example/quit-rent/bill/" + NoPgnhm, BrowserLaunchMode.SystemPreferred);
        }
    }

}

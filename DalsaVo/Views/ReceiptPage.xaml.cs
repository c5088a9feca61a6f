/*
 * Shows a receipt page for the given receipt number in a web view, keeping it hidden behind a
 * loading indicator while pages load, and opens a separate receipt address in the system browser
 * from a toolbar item.
 */
using DalsaVo.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPage : ContentPage
    {
        public ReceiptPage (string NoResit)
		{
			InitializeComponent ();
            // The receipt number is kept as this item's BindingContext so the click handler can
            // read it back from its sender.
            this.downloadPDF.BindingContext = NoResit;
            this.webView.Source = "https://portal.example/node/mobile/receipt/quit-rent/" + NoResit;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The loading state is reset on each appearance, and webviewNavigated reveals the view
            // once a load finishes.
            this.pageLoading.IsVisible = true;
            this.webView.IsVisible = false;
        }

        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            this.pageLoading.IsVisible = true;
            this.webView.IsVisible = false;
        }

        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            this.pageLoading.IsVisible = false;
            this.webView.IsVisible = true;
        }

        private async void DownloadToolbarItem_Clicked(object sender, EventArgs e)
        {
            // A BindingContext that isn't a string gives null, which concatenation treats as
            // empty.
            String noResit = (sender as ToolbarItem).BindingContext as String;
            await Xamarin.Essentials.Browser.OpenAsync("https://payment.example/receipt/" + noResit + "/quit-rent/type/single");
        }
    }
}

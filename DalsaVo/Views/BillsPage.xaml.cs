/*
 * Shows the user's accounts through a BillsViewModel and reloads it whenever the page appears and
 * after each choice from an account's More menu. Three handlers open CukaiPage. The More menu
 * offers View Receipt only for accounts that are not unpaid; its choices open a page or call the
 * remove service.
 */
using DalsaVo.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;

namespace DalsaVo.Views
{
    public partial class BillsPage : ContentPage
    {
        BillsViewModel _viewModel;

        public BillsPage()
        {
            InitializeComponent();

            // The view model is also kept in a field so that OnAppearing and the More handler can
            // reload it.
            BindingContext = _viewModel = new BillsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        async void ChangeAccountTapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new CukaiPage());
        }

        async void ArrowButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new CukaiPage());
        }

        async void AddAccountButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CukaiPage());
        }

        async void MoreButton_Clicked(object sender, EventArgs e)
        {
            // Each More button is bound to its row's Cukai account.
            var account = ((Button)sender).BindingContext as Models.Cukai;
            string action = "";
            if (account.IsUnpaid)
            {
                action = await DisplayActionSheet("More ...", "Cancel", null, "View Bill", "Remove Account");
            }
            else
            {
                action = await DisplayActionSheet("More ...", "Cancel", null, "View Bill", "View Receipt", "Remove Account");
            }
            // Cancel or dismissing the sheet matches no case, so only the reload below runs.
            switch (action)
            {
                case "View Receipt":
                    await Navigation.PushAsync(new ReceiptPage(account.NoResit));
                    break;
                case "View Bill":
                    await Navigation.PushAsync(new BillPage(account.NoPgnhm));
                    break;
                case "Remove Account":
                    await RemoveAccount(account.NoPgnhm);
                    break;
            }
            // The reload runs after every choice, so a removed account disappears from the list.
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        private async Task RemoveAccount(String PgnhmNo)
        {
            var jsonObject = await Services.CukaiService.HttpRemoveAsync(PgnhmNo);
            // A missing key becomes "N/A", which fails the check below and shows up in the alert.
            var status = jsonObject.GetValue("status") == null ? "N/A" : jsonObject.GetValue("status").ToString();
            var message = jsonObject.GetValue("message") == null ? "N/A" : jsonObject.GetValue("message").ToString();
            // The comparison ignores case, so "ok" with "Success" counts as a successful removal.
            if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
            {
                Preferences.Set("SelectedAccountNo", "");
            }
            else
            {
                await Shell.Current.DisplayAlert("Info", "Remove Account Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
            }
        }
    }
}

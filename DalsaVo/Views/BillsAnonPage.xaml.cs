/*
 * Shows the bills for one account number through a BillsAnonViewModel bound as the page's context,
 * which is refreshed when the page appears. Each item's More button opens an action sheet,
 * navigates to that item's bill or receipt page, then re-runs the appearing refresh.
 */
using DalsaVo.Models;
using DalsaVo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsAnonPage : ContentPage
    {
        BillsAnonViewModel _viewModel;

        public BillsAnonPage(string NoAkaun)
        {
            InitializeComponent();
            // The same instance is kept in _viewModel so OnAppearing and the button handler can
            // reach it.
            BindingContext = _viewModel = new BillsAnonViewModel(NoAkaun);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        private async void MoreButton_Clicked(object sender, EventArgs e)
        {
            var account = ((Button)sender).BindingContext as Cukai;

            string action = "";
            // Unpaid items are offered only View Bill; paid ones also get View Receipt.
            if (account.IsUnpaid)
            {
                action = await DisplayActionSheet("More ...", "Cancel", null, "View Bill");
            }
            else
            {
                action = await DisplayActionSheet("More ...", "Cancel", null, "View Bill", "View Receipt");
            }

            switch (action)
            {
                case "View Bill":
                    await Navigation.PushAsync(new BillPage(account.NoPgnhm));
                    break;
                case "View Receipt":
                    await Navigation.PushAsync(new ReceiptPage(account.NoResit));
                    break;
                case "History":
                    break;
                default:
                    break;
            }

            // Re-runs the appearing logic after the sheet or push completes, so the view model
            // refreshes even when Cancel was chosen.
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

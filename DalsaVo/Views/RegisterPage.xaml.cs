using DalsaVo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class RegisterPage : ContentPage
    {
        RegisterViewModel _viewModel;

        public RegisterPage()
        {
            InitializeComponent();
            // As the search pages do, each new form starts without an earlier account type or state.
            Preferences.Set("RegisterAccountType", "");
            Preferences.Set("RegisterState", "");
            BindingContext = _viewModel = new RegisterViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs again on the return from AccountTypeListPage, which wrote its choice.
            _viewModel.OnAppearing();
        }

        async void AccountTypeButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AccountTypeListPage());
        }

        void StateEntry_Completed(object sender, EventArgs e)
        {
            // The view model restores the state from this key on every appearance.
            Preferences.Set("RegisterState", ((Entry)sender).Text);
        }
    }
}

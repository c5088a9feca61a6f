/*
 * Deletes an account from a modal page, using the email given at construction and the typed
 * password. An OK/SUCCESS reply clears the stored session profile, shows an alert and navigates
 * back; any other reply or an exception is reported in an alert.
 */
using DalsaVo.Models;
using DalsaVo.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeletePage : ContentPage
    {

        string email;

        public DeletePage(string Email)
        {
            InitializeComponent();
            email = Email;
        }

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var response = await AccountService.HttpDeleteAsync(email, Password.Text);
                // A missing key becomes "N/A", so the success test below fails rather than
                // throwing.
                string status = response.GetValue("status") == null? "N/A":response.GetValue("status").ToString();
                string message = response.GetValue("message") == null ? "N/A" : response.GetValue("message").ToString();
                // ToUpper makes both checks case-insensitive, so "ok" with "Success" counts as
                // success.
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    await SessionDataStore.UnsetProfileAsync();
                    await Shell.Current.DisplayAlert("Info", "Delete Account Success!", "OK");
                    // This pops the Shell navigation stack, while the close button pops the modal
                    // stack.
                    await Shell.Current.Navigation.PopAsync();
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Delete Account Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }
            }
            catch (Exception ex)
            {
                // Errors from the request or from navigation end up here as an alert instead of
                // escaping the async void handler.
                string exception = "OnDeleteCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exception, "OK");
            };
        }
    }
}

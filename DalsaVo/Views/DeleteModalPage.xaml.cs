/*
 * Deletes the account for the email given at construction, after the user types the password into
 * this modal. The server reply is checked for status and message values; on success the stored
 * profile is cleared and the modal closed, otherwise both values are shown. Any exception along
 * the way is shown as an alert.
 */
using System;
using Newtonsoft.Json.Linq;
using DalsaVo.Services;
using DalsaVo.Utilities;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class DeleteModalPage : ContentPage
    {
        string email;

        public DeleteModalPage(string Email)
        {
            InitializeComponent();
            email = Email;
        }

        // dismiss or close the modal window
        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        // deletes the account after password confirmation
        async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                JObject result = await AccountService.HttpDeleteAsync(email, Password.Text);

                // Missing keys become "N/A" so the check and the failure alert never deal with
                // null.
                string status = result.GetValue("status") == null ? "N/A" : result.GetValue("status").ToString();
                string message = result.GetValue("message") == null ? "N/A" : result.GetValue("message").ToString();

                // Both must match, ignoring case; "ok" with "Success" passes, while "OK" with any
                // other message fails.
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    // delete successful -> unset SessionDataStore
                    await SessionDataStore.UnsetProfileAsync();

                    await Shell.Current.DisplayAlert("Info", "Delete Account Success!", "OK");
                    // Runs only after the user dismisses the success alert.
                    await Shell.Current.Navigation.PopModalAsync();                    
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Delete Account Failed!" + "\n" + "Status: " + status + "\n" + "Message: " + message, "OK");
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the delete call, the profile reset and navigation alike.
                string errMsg = "OnDeleteCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", errMsg, "OK");
            }
        }
    }
}

/*
 * Handles a password change form. ChangeCommand stays disabled until all three password fields
 * hold non-blank text, and this is re-checked on every property change. Running the command
 * fetches the session profile for the user's email and sends it to AccountService with the
 * current, new and confirm values. An OK/SUCCESS reply confirms and pops the page; any other reply
 * or any exception is shown as an alert.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using DalsaVo.Models;
using DalsaVo.Services;
using System;

namespace DalsaVo.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private Profile _sessionData;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmNewPassword;

        public Command ChangeCommand { get; }

        public ChangePasswordViewModel()
        {
            // Passing ValidateChangeData as canExecute ties the command's enabled state to the
            // three fields.
            ChangeCommand = new Command(OnChangeCommand, ValidateChangeData);
            // Any property change, SessionData included, re-runs ValidateChangeData; without this
            // the command would keep the enabled state it had at construction.
            PropertyChanged +=
                (_, __) => ChangeCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Only checks that each field is non-blank. NewPassword and ConfirmNewPassword are not
        /// compared here; both are sent as typed.
        /// </summary>
        private bool ValidateChangeData()
        {
            return !string.IsNullOrWhiteSpace(_currentPassword)
                && !string.IsNullOrWhiteSpace(_newPassword)
                && !string.IsNullOrWhiteSpace(_confirmNewPassword);
        }

        public Profile SessionData
        {
            get => _sessionData;
            set => SetProperty(ref _sessionData, value);
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetProperty(ref _confirmNewPassword, value);
        }

        private async void OnChangeCommand()
        {
            try
            {
                // The profile is reloaded on each run, so the request uses the current session's
                // email.
                SessionData = await SessionDataStore.GetProfileAsync();
                var response = await AccountService.HttpChangePasswordAsync(SessionData.UserEmail, CurrentPassword, NewPassword, ConfirmNewPassword);
                var status = response.GetValue("status") == null ? "N/A" : response.GetValue("status").ToString();
                var message = response.GetValue("message") == null ? "N/A" : response.GetValue("message").ToString();
                // Both status OK and message SUCCESS are needed, in any letter case; anything
                // else, including a missing field read as 'N/A', counts as a failure.
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    await Shell.Current.DisplayAlert("Info", "Change Password Success!", "OK");
                    // Pops back only after the user dismisses the alert, because the alert is
                    // awaited.
                    await Shell.Current.Navigation.PopAsync();
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Change Password Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }
            }
            catch (Exception ex)
            {
                var result = "OnLoginCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", result, "OK");
            }
        }
    }
}

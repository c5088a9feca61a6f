/*
 * Holds the email and password typed for sign-in and runs the login request through LoginService.
 * LoginCommand is enabled only while both fields are non-blank, and any property change re-checks
 * this. On a successful reply the account fields are saved as the session profile through
 * SessionDataStore and the page is popped. A failed reply or an exception is shown as an alert and
 * the page stays open. CloseCommand pops the page and RegisterCommand pushes a registration page.
 */
using DalsaVo.Models;
using DalsaVo.Services;
using DalsaVo.Views;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class AuthViewModel : BaseViewModel
    {
        private string _email;
        private string _password;

        public Command CloseCommand { get; }
        public Command LoginCommand { get; }

        public AuthViewModel()
        {
            CloseCommand = new Command(OnCloseCommand);
            LoginCommand = new Command(OnLoginCommand, ValidateLoginData);
            RegisterCommand = new Command(OnRegisterCommand);

            // Any PropertyChanged event calls ChangeCanExecute, which makes the command re-query
            // ValidateLoginData, so its enabled state follows the fields as they change.
            PropertyChanged +=
                (_, __) => LoginCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Whitespace-only input counts as empty, so an email of "  " keeps login disabled.
        /// </summary>
        private bool ValidateLoginData()
        {
            return
                !string.IsNullOrWhiteSpace(_email) &&
                !string.IsNullOrWhiteSpace(_password);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private async void OnCloseCommand()
        {
            await Shell.Current.Navigation.PopAsync();
        }

        public System.Windows.Input.ICommand RegisterCommand { get; }

        private async void OnRegisterCommand()
        {
            await Shell.Current.Navigation.PushAsync(new RegisterPage());
        }

        private async void OnLoginCommand()
        {
            try
            {
                // The reply is read as a JSON object with top-level status, message and body
                // entries.
                JObject jsonData = await LoginService.HttpLoginAsync(Email, Password);

                string _status = jsonData.GetValue("status") == null ? "N/A" : jsonData.GetValue("status").ToString();
                string _message = jsonData.GetValue("message") == null ? "N/A" : jsonData.GetValue("message").ToString();

                // The comparison is case-insensitive through ToUpper, so "ok" with "Success"
                // passes; a missing field became "N/A" above, fails here and then shows up in the
                // alert text.
                if (_status.ToUpper().Equals("OK") && _message.ToUpper().Equals("SUCCESS"))
                {
                    JObject _body = (JObject)jsonData.GetValue("body");

                    JObject _akaun = (JObject)_body.GetValue("akaun");

                    // Each Profile field is copied from the body.akaun object by key, and a
                    // missing key gives an empty string rather than null.
                    Profile _profile = new Profile
                    {
                        UserId = _akaun.GetValue("id") == null ? "" : _akaun.GetValue("id").ToString(),
                        UserFullname = _akaun.GetValue("nama") == null ? "" : _akaun.GetValue("nama").ToString(),
                        UserNoKP = _akaun.GetValue("no_KP") == null ? "" : _akaun.GetValue("no_KP").ToString(),
                        UserNoTel = _akaun.GetValue("no_TEL") == null ? "" : _akaun.GetValue("no_TEL").ToString(),
                        UserEmail = _akaun.GetValue("emel") == null ? "" : _akaun.GetValue("emel").ToString(),
                        UserRole = _akaun.GetValue("kod_PERANAN") == null ? "" : _akaun.GetValue("kod_PERANAN").ToString(),
                        UserRepCode = _akaun.GetValue("kodpy") == null ? "" : _akaun.GetValue("kodpy").ToString(),
                        UserStatusCode = _akaun.GetValue("kod_STATUS") == null ? "" : _akaun.GetValue("kod_STATUS").ToString()
                    };

                    // The profile is stored before the page is popped.
                    await SessionDataStore.SetProfileAsync(_profile);

                    await Shell.Current.Navigation.PopAsync();
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Login Failed!" + "\nStatus: " + _status + "\nMessage: " + _message, "OK");
                }
            }
            catch (Exception _e)
            {
                // Exceptions from the request, the JSON casts, the profile save or navigation end
                // up here and are shown as an alert instead of being thrown out of the async void
                // handler.
                string _msg = "OnLoginCommand Exception: - " + _e.Message;

                await Shell.Current.DisplayAlert("Exception", _msg, "OK");
            }
        }
    }
}

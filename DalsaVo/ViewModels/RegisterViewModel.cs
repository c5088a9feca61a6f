/*
 * Backs the registration form. RefreshData loads the chosen account type and state from
 * preferences. The register command stays disabled until every required field is non-blank, and
 * OnRegisterCommand submits the form. For account type 08 it first verifies the NRIC with the rep
 * service and passes the returned py_KOD as the rep code; other types register with a null rep
 * code. The password match is checked only after that step, and any exception along the way ends
 * in a single alert.
 */
using DalsaVo.Services;
using DalsaVo.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        #region Data Members(Private)
        private string _name;
        private string _email;
        private string _phoneNo;
        private string _nric;
        private string _accountType;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _address4;
        private string _postcode;
        private string _city;
        private string _state;
        private string _password;
        private string _confirmPassword;
        #endregion Data Members

        #region Binnding Members(Public)
        public Command RegisterCommand { get; }
        public RegisterViewModel()
        {
            RegisterCommand = new Command(OnRegisterCommand, ValidateRegisterData);
            // Every raised property change re-runs ValidateRegisterData, so the command's enabled
            // state follows the fields as they change.
            this.PropertyChanged += (_, __) => RegisterCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Address3 and Address4 may be blank; every other field needs a non-whitespace character.
        /// That the two passwords match is not checked here but in OnRegisterCommand, which shows
        /// an error alert.
        /// </summary>
        private bool ValidateRegisterData()
        {
            return !string.IsNullOrWhiteSpace(_name)
                && !string.IsNullOrWhiteSpace(_email)
                && !string.IsNullOrWhiteSpace(_phoneNo)
                && !string.IsNullOrWhiteSpace(_nric)
                && !string.IsNullOrWhiteSpace(_accountType)
                && !string.IsNullOrWhiteSpace(_address1)
                && !string.IsNullOrWhiteSpace(_address2)
                && !string.IsNullOrWhiteSpace(_postcode)
                && !string.IsNullOrWhiteSpace(_city)
                && !string.IsNullOrWhiteSpace(_state)
                && !string.IsNullOrWhiteSpace(_password)
                && !string.IsNullOrWhiteSpace(_confirmPassword);
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        public string PhoneNo
        {
            get { return _phoneNo; }
            set { SetProperty(ref _phoneNo, value); }
        }
        public string NRIC
        {
            get { return _nric; }
            set { SetProperty(ref _nric, value); }
        }
        public string AccountType
        {
            get { return _accountType; }
            set { SetProperty(ref _accountType, value); }
        }
        public string Address1
        {
            get { return _address1; }
            set { SetProperty(ref _address1, value); }
        }
        public string Address2
        {
            get { return _address2; }
            set { SetProperty(ref _address2, value); }
        }
        public string Address3
        {
            get { return _address3; }
            set { SetProperty(ref _address3, value); }
        }
        public string Address4
        {
            get { return _address4; }
            set { SetProperty(ref _address4, value); }
        }
        public string Postcode
        {
            get { return _postcode; }
            set { SetProperty(ref _postcode, value); }
        }
        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }
        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }
        #endregion Binnding Members

        #region Functions(Public)
        public void OnAppearing()
        {
            IsBusy = true;
        }
        #endregion Functions

        #region Refresh View Command
        private Command _refreshViewCommand;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public Command RefreshViewCommand
        {
            get
            {
                return _refreshViewCommand ??
                    (_refreshViewCommand = new Command(() =>
                    {
                        RefreshData();
                    }));
            }
        }

        private void RefreshData()
        {
            // These keys are read but not written in this class; an unset key gives an empty
            // string, which keeps the register command disabled.
            AccountType = Preferences.Get("RegisterAccountType", "");
            State = Preferences.Get("RegisterState", "");

            IsBusy = false;
        }
        #endregion Refresh View Command

        #region Handlers
        private async void OnRegisterCommand()
        {
            try
            {
                // The split has a limit of 2, so "08 - Label" gives ["08 ", " Label"] and only
                // element 0 is sent, trimmed. A value with no hyphen is sent whole.
                string[] accountTypeArray = AccountType.Split(new[] { '-' }, 2);
                string[] stateArray = State.Split(new[] { '-' }, 2);

                string repCode = null;
                bool register = false;
                // Only account type 08 needs verification: '08 - x' splits and trims to '08' and
                // takes this branch.
                if (accountTypeArray[0].Trim().Equals("08"))
                {
                    var data = await AccountService.HttpRepAsync(NRIC);

                    string status = (data.GetValue("status") == null) ? "N/A" : data.GetValue("status").ToString();
                    string message = (data.GetValue("message") == null) ? "N/A" : data.GetValue("message").ToString();

                    // Needs status OK and message VERIFIED, case-insensitively; a missing field
                    // reads 'N/A' and fails.
                    if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("VERIFIED"))
                    {
                        var body = (JObject)data.GetValue("body");
                        // A missing body or penyampai becomes null here, and the next GetValue
                        // call throws into the catch below.
                        var penyampai = (JObject)body.GetValue("penyampai");

                        // A missing py_KOD leaves repCode null, and registration still goes ahead.
                        repCode = (penyampai.GetValue("py_KOD") == null) ? null : penyampai.GetValue("py_KOD").ToString();

                        register = true;
                    }
                    else {
                        // Verification failed, so register stays false and nothing is submitted.
                        await Shell.Current.DisplayAlert("Info", "Status: " + status + "\nMessage: " + message, "OK");
                    }
                }
                else {
                    register = true;
                }

                if (register)
                {
                    // Ordinal, case-sensitive comparison. It runs only after verification succeeds
                    // or is skipped, so a failed verification never reaches the password alert.
                    if (Password.Equals(ConfirmPassword))
                    {
                        // Account type and state are sent as their trimmed code parts; all other
                        // fields are sent exactly as typed.
                        var data = await AccountService.HttpRegisterAsync(repCode, Name, Email, PhoneNo, NRIC, accountTypeArray[0].Trim(), Address1, Address2, Address3, Address4, Postcode, City, stateArray[0].Trim(), Password);

                        string status = (data.GetValue("status") == null) ? "N/A" : data.GetValue("status").ToString();
                        string message = (data.GetValue("message") == null) ? "N/A" : data.GetValue("message").ToString();

                        // Success requires status OK and message SUCCESS, compared
                        // case-insensitively.
                        if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                        {
                            // Popped before the alert, so the message appears over the page the
                            // user returns to.
                            await Shell.Current.Navigation.PopAsync();

                            await Shell.Current.DisplayAlert("Info", "Registration successful, please verify your email address first before login!", "OK");
                        }
                        else
                        {
                            await Shell.Current.DisplayAlert("Info", "Registration Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                        }
                    }
                    else
                    {
                        await Shell.Current.DisplayAlert("Error", "Password confirmation did not match!", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // One handler covers failed requests and missing JSON members alike, showing the
                // exception message with the method name as prefix.
                Debug.WriteLine("OnRegisterCommand Exception: - " + ex);
                var s = "OnRegisterCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", s, "OK");
            }
        }
        #endregion Handlers
    }
}

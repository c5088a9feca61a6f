/*
 * Backs a search form. RefreshData loads the session profile to set the IsWakil pair, asks
 * AccountService for the operation-hour and holiday flags, and restores Pejabat, Peguam, Urusan
 * and NoPgnhm from Preferences. It then clears the IsBusy flag that OnAppearing raised.
 * SearchCommand stays disabled until ValidateSearch passes. When run, it saves NoPgnhm and opens
 * CarianModalPage in mode "CS" with codes taken from Peguam and the profile.
 */
using System;

using Xamarin.Forms;
using DalsaVo.Models;
using DalsaVo.Services;
using DalsaVo.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace DalsaVo.ViewModels
{
    public class CarianPersendirianViewModel : BaseViewModel
    {
        private Profile _sessionData;
        /// <summary>
        /// Each Is/IsNot pair is always assigned together as opposites so a view can bind either
        /// one.
        /// </summary>
        private bool _isWakil;
        private bool _isNotWakil;
        private bool _isOperationHour;
        private bool _isNotOperationHour;
        private bool _isHoliday;
        private bool _isNotHoliday;
        private String _pejabat;
        private String _peguam;
        private String _urusan;
        private String _noPgnhm;

        public Command SearchCommand { get; }

        public CarianPersendirianViewModel()
        {
            SearchCommand = new Command(OnSearchCommand, ValidateSearch);
            // Any property change re-evaluates ValidateSearch, so the command tracks user edits as
            // well as the values RefreshData restores.
            PropertyChanged += (_, __) => SearchCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Peguam is optional; Pejabat, Urusan and NoPgnhm must each hold non-whitespace text.
        /// </summary>
        bool ValidateSearch()
        {
            return !String.IsNullOrWhiteSpace(_pejabat)
                && !String.IsNullOrWhiteSpace(_urusan)
                && !String.IsNullOrWhiteSpace(_noPgnhm);
        }

        public Profile SessionData
        {
            get => _sessionData;
            set => SetProperty(ref _sessionData, value);
        }
        
        public bool IsWakil
        {
            get => _isWakil;
            set => SetProperty(ref _isWakil, value);
        }

        public bool IsNotWakil
        {
            get => _isNotWakil;
            set => SetProperty(ref _isNotWakil, value);
        }

        public bool IsOperationHour
        {
            get => _isOperationHour;
            set => SetProperty(ref _isOperationHour, value);
        }

        public bool IsNotOperationHour
        {
            get => _isNotOperationHour;
            set => SetProperty(ref _isNotOperationHour, value);
        }

        public bool IsHoliday
        {
            get => _isHoliday;
            set => SetProperty(ref _isHoliday, value);
        }

        public bool IsNotHoliday
        {
            get => _isNotHoliday;
            set => SetProperty(ref _isNotHoliday, value);
        }

        public string Pejabat
        {
            get => _pejabat;
            set => SetProperty(ref _pejabat, value);
        }

        public string Peguam
        {
            get => _peguam;
            set => SetProperty(ref _peguam, value);
        }

        public string Urusan
        {
            get => _urusan;
            set => SetProperty(ref _urusan, value);
        }

        public string NoPgnhm
        {
            get => _noPgnhm;
            set => SetProperty(ref _noPgnhm, value);
        }
        /// <summary>
        /// Only raises IsBusy; RefreshData does the loading and lowers it at its end.
        /// </summary>
        public void OnAppearing()
        {


            IsBusy = true;
        }

        private Command _refreshViewCommand;
        public Command RefreshViewCommand
        {
            get
            {
                // Built on first read and reused; it calls RefreshData, an async void method,
                // without waiting.
                return _refreshViewCommand ?? (_refreshViewCommand = new Command(() =>
                {
                    RefreshData();
                }));
            }
        }

        private async void RefreshData()
        {

            // Starts from an empty Profile so a failed fetch does not leave the previous session's
            // role or rep code in use.
            SessionData = new Profile();
            try
            {
                SessionData = await SessionDataStore.GetProfileAsync();
            }
            catch (Exception ex)
            {
                String exc = "LoadSessionData Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exc, "OK");
            }

            // Role "08" is the only value that sets IsWakil.
            if (SessionData.UserRole.Equals("08"))
            {
                IsWakil = true;
                IsNotWakil = false;
            }
            else
            {
                IsWakil = false;
                IsNotWakil = true;
            }

            JObject jsonHourResponse = await AccountService.HttpOperationHourAsync();

                // A missing status or message becomes "N/A", which fails the success check and is
                // shown in the alert.
                String status = jsonHourResponse.GetValue("status") == null ? "N/A" : jsonHourResponse.GetValue("status").ToString();
                String message = jsonHourResponse.GetValue("message") == null ? "N/A" : jsonHourResponse.GetValue("message").ToString();

                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)jsonHourResponse.GetValue("body");

                    // A missing flag counts as "N", and only the exact string "Y" turns it on; the
                    // holiday flag below follows the same rule.
                    if ((body.GetValue("operation") == null ? "N" : body.GetValue("operation").ToString()).Equals("Y"))
                    {
                        IsOperationHour = true;
                        IsNotOperationHour = false;
                    }
                    else
                    {
                        IsOperationHour = false;
                        IsNotOperationHour = true;
                    }

                    if ((body.GetValue("holiday") == null ? "N" : body.GetValue("holiday").ToString()).Equals("Y"))
                    {
                        IsHoliday = true;
                        IsNotHoliday = false;
                    }
                    else
                    {
                        IsHoliday = false;
                        IsNotHoliday = true;
                    }
                }
                else
                {
                    // On a rejected reply, IsOperationHour and IsHoliday both fall back to false
                    // before the alert is shown.
                    IsOperationHour = false;
                    IsNotOperationHour = true;
                    IsHoliday = false;
                    IsNotHoliday = true;
                    await Shell.Current.DisplayAlert("Info", "Verify Operation Hour Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }

            // Restores saved values. A key never written returns "", which ValidateSearch treats
            // as blank.
            Pejabat = Preferences.Get("SelectedPejabat", "");
            Peguam = Preferences.Get("SelectedPeguam", "");
            Urusan = Preferences.Get("SelectedUrusan", "");
            NoPgnhm = Preferences.Get("SelectedNoPgnhm", "");

            IsBusy = false;

        }

        private async void OnSearchCommand()
        {
            // Saving NoPgnhm lets the next RefreshData restore it.
            Preferences.Set("SelectedNoPgnhm", NoPgnhm);

            String tmpRepCode = "";
            String tmpLawyerCode = "";
            // Both codes are passed only when Peguam and the profile's UserRepCode are non-empty;
            // otherwise both stay "". The lawyer code is the trimmed text before the first hyphen,
            // so "A12 - Name" gives "A12". Text with no hyphen is used whole after trimming.
            if (Peguam != null && Peguam.Length > 0 && SessionData.UserRepCode.Length > 0)
            {
                tmpLawyerCode = Peguam.Split(new char[] { '-' }, 2)[0].Trim();
                tmpRepCode = SessionData.UserRepCode;
            }


            // Opens the modal in mode "CS"; CarianRasmiViewModel opens the same page with "CR".
            await Shell.Current.Navigation.PushModalAsync(new CarianModalPage("CS", tmpRepCode, tmpLawyerCode));
        }
    }

}

/*
 * Backs a search form that works the same way as CarianPersendirianViewModel but opens the search
 * modal in mode "CR". RefreshData loads the profile to set the IsWakil pair, reads the
 * operation-hour and holiday flags from AccountService, and restores the form fields from
 * Preferences. It then lowers the IsBusy flag that OnAppearing raised. SearchCommand is enabled
 * only while ValidateSearch passes; it saves NoPgnhm and passes lawyer and rep codes to
 * CarianModalPage.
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
    public class CarianRasmiViewModel : BaseViewModel
    {
        private Profile _sessionData;
        /// <summary>
        /// Each Is/IsNot pair is always set together as opposites so a view can bind either one.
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

        public CarianRasmiViewModel()
        {
            SearchCommand = new Command(OnSearchCommand, ValidateSearch);
            // Every property change re-runs ValidateSearch, so the command's enabled state follows
            // both edits and restored values.
            PropertyChanged += (_, __) => SearchCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Pejabat, Urusan and NoPgnhm must be non-blank; Peguam may be empty.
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
        /// Only raises IsBusy; loading happens in RefreshData, which lowers it at its end.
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
                // Created once and reused; RefreshData is async void and is not awaited.
                return _refreshViewCommand ?? (_refreshViewCommand = new Command(() =>
                {
                    RefreshData();
                }));
            }
        }

        private async void RefreshData()
        {

            // The empty Profile replaces any previous session before the fetch, so a thrown fetch
            // leaves no stale role or rep code.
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

            // Only role "08" sets IsWakil.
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

                // Missing status or message text becomes "N/A", which fails the check below and is
                // shown in the alert.
                String status = jsonHourResponse.GetValue("status") == null ? "N/A" : jsonHourResponse.GetValue("status").ToString();
                String message = jsonHourResponse.GetValue("message") == null ? "N/A" : jsonHourResponse.GetValue("message").ToString();

                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)jsonHourResponse.GetValue("body");

                    // An absent flag is read as "N", and only an exact "Y" sets the flag; the
                    // holiday check uses the same rule.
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
                    // When the reply is rejected, both IsOperationHour and IsHoliday are set to
                    // false before the alert.
                    IsOperationHour = false;
                    IsNotOperationHour = true;
                    IsHoliday = false;
                    IsNotHoliday = true;
                    await Shell.Current.DisplayAlert("Info", "Status Operation Hour: " + status + "\nMessage: " + message, "OK");
                }

            // Keys never written come back as "", which keeps ValidateSearch false until the user
            // fills the field.
            Pejabat = Preferences.Get("SelectedPejabat", "");
            Peguam = Preferences.Get("SelectedPeguam", "");
            Urusan = Preferences.Get("SelectedUrusan", "");
            NoPgnhm = Preferences.Get("SelectedNoPgnhm", "");

            IsBusy = false;

        }

        private async void OnSearchCommand()
        {
            // Stored so that the next RefreshData shows the same number.
            Preferences.Set("SelectedNoPgnhm", NoPgnhm);

            String tmpRepCode = "";
            String tmpLawyerCode = "";
            // Codes are passed only when both Peguam and UserRepCode are non-empty, otherwise both
            // are "". The lawyer code is Peguam's trimmed text before its first hyphen, for
            // example "B7 - Name" gives "B7".
            if (Peguam != null && Peguam.Length > 0 && SessionData.UserRepCode.Length > 0)
            {
                tmpLawyerCode = Peguam.Split(new char[] { '-' }, 2)[0].Trim();
                tmpRepCode = SessionData.UserRepCode;
            }


            // Mode "CR" is the only argument that differs from the matching call in
            // CarianPersendirianViewModel.
            await Shell.Current.Navigation.PushModalAsync(new CarianModalPage("CR", tmpRepCode, tmpLawyerCode));
        }
    }

}

/*
 * Loads the signed-in profile and the four picker values saved in preferences, then lets the user
 * confirm them into a search number. RefreshViewCommand runs RefreshData, which sets the
 * representative flags from the profile's role and reloads Daerah, Mukim, JenisHakmilik and
 * NoHakmilik. ConfirmCommand is enabled only while all four are non-blank; it builds NoPgnhm,
 * stores it and closes the page. OnAppearing only sets IsBusy, and RefreshData is what clears it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using DalsaVo.Models;
using DalsaVo.Services;
using System;

namespace DalsaVo.ViewModels
{
    /// <summary>
    /// Builds the title search number from district, mukim, title type and title number, and saves
    /// it for the search screen.
    /// </summary>
    public class HakmilikViewModel : BaseViewModel
    {
        private Profile _sessionData;
        /// <summary>
        /// IsWakil and IsNotWakil are always set together as opposites in RefreshData, so a view
        /// can bind to either one.
        /// </summary>
        private bool _isWakil;
        private bool _isNotWakil;
        private string _daerah;
        private string _mukim;
        private string _jenisHakmilik;
        private string _noHakmilik;
        private string _noPgnhm;

        public Command ConfirmCommand { get; }

        public HakmilikViewModel()
        {
            ConfirmCommand = new Command(OnConfirmCommand, ValidateConfirm);
            // Any property change re-checks CanExecute, including changes to IsBusy and NoPgnhm,
            // not only the four inputs.
            PropertyChanged +=
                (_, __) => ConfirmCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Reads the backing fields. A missing preference loads as "", so Confirm stays disabled
        /// until all four values have been stored.
        /// </summary>
        private bool ValidateConfirm()
        {
            return !string.IsNullOrWhiteSpace(_daerah) &&
                !string.IsNullOrWhiteSpace(_mukim) &&
                !string.IsNullOrWhiteSpace(_jenisHakmilik) &&
                !string.IsNullOrWhiteSpace(_noHakmilik);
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

        public string Daerah
        {
            get => _daerah;
            set => SetProperty(ref _daerah, value);
        }

        public string Mukim
        {
            get => _mukim;
            set => SetProperty(ref _mukim, value);
        }

        public string JenisHakmilik
        {
            get => _jenisHakmilik;
            set => SetProperty(ref _jenisHakmilik, value);
        }

        public string NoHakmilik
        {
            get => _noHakmilik;
            set => SetProperty(ref _noHakmilik, value);
        }

        public string NoPgnhm
        {
            get => _noPgnhm;
            set => SetProperty(ref _noPgnhm, value);
        }

        public void OnAppearing()
        {
            IsBusy = true;
        }

        private Command _refreshViewCommand;
        public Command RefreshViewCommand
        {
            get
            {
                // Created once on first access and then reused.
                return _refreshViewCommand ?? (_refreshViewCommand = new Command(() =>
                {
                    RefreshData();
                }));
            }
        }

        /// <summary>
        /// A failed profile load shows an alert and then falls through with the blank Profile, so
        /// the preferences still load and IsBusy still clears.
        /// </summary>
        private async void RefreshData()
        {
            // Set first so that UserRole can still be read when the load below throws.
            SessionData = new Profile();
            try
            {
                SessionData = await SessionDataStore.GetProfileAsync();
            }
            catch (Exception ex)
            {
                var result = "LoadSessionData Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", result, "OK");
            }
            // Role "08" is treated as a representative (IsWakil); a null role, as on the blank
            // Profile left after a failed load, is not.
            if (SessionData.UserRole == "08")
            {
                IsWakil = true;
                IsNotWakil = false;
            }
            else
            {
                IsWakil = false;
                IsNotWakil = true;
            }

            Daerah = Preferences.Get("SelectedDaerah", "");
            Mukim = Preferences.Get("SelectedMukim", "");
            JenisHakmilik = Preferences.Get("SelectedJenisHakmilik", "");
            NoHakmilik = Preferences.Get("SelectedNoHakmilik", "");

            IsBusy = false;
        }

        private async void OnConfirmCommand()
        {
            // Only index 0 is used, so a value without '-' does not throw; the whole trimmed value
            // becomes the code. NoHakmilik is padded but never cut, so a number longer than 8
            // digits goes in unchanged.
            var daerahKod = Daerah.Split(new[] { '-' }, 2);
            var mukimKod = Mukim.Split(new[] { '-' }, 2);
            var jenisHakmilikKod = JenisHakmilik.Split(new[] { '-' }, 2);
            // Each picker value keeps only the code before '-'; the title number is padded with
            // zeros to 8 digits. Example: district "01", mukim "02", type "HSD" and number "123"
            // give "050102HSD00000123".
            NoPgnhm = "05" + daerahKod[0].Trim() + mukimKod[0].Trim() + jenisHakmilikKod[0].Trim() + NoHakmilik.PadLeft(8, '0');

            // Saved under the key CarianViewModel reads, then this page closes.
            Preferences.Set("SelectedNoPgnhm", NoPgnhm);
            await Shell.Current.Navigation.PopAsync();
        }
    }
}

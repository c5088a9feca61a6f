/*
 * Holds the perserahan search form. Refresh loads pejabat, urusan and number from saved
 * preferences; search saves the entered number and pushes the result page with all three values.
 * The search command is re-evaluated on every property change, so it is enabled only while all
 * three fields are filled and the number contains a '/'.
 */
using DalsaVo.Services;
using DalsaVo.Views;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class PerserahanViewModel : BaseViewModel
    {
        #region Data Members(Private)

        private string _pejabat;
        private string _urusan;
        private string _noPerserahan;
        #endregion Data Members

        #region Binnding Members(Public)
        public Command SearchCommand { get; }
        public PerserahanViewModel()
        {
            SearchCommand = new Command(OnSearchCommand, ValidateSearch);
            // Any raised property change re-runs ValidateSearch through ChangeCanExecute.
            this.PropertyChanged += (_, __) => SearchCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Example: both selections set with number '12/34' passes, while '1234' fails for lack of
        /// a '/'.
        /// </summary>
        private bool ValidateSearch()
        {
            return !string.IsNullOrWhiteSpace(_pejabat)
                && !string.IsNullOrWhiteSpace(_urusan)
                && !string.IsNullOrWhiteSpace(_noPerserahan) && _noPerserahan.Contains("/");
        }

        public string Pejabat
        {
            get { return _pejabat; }
            set { SetProperty(ref _pejabat, value); }
        }
        public string Urusan
        {
            get { return _urusan; }
            set { SetProperty(ref _urusan, value); }
        }
        public string NoPerserahan
        {
            get { return _noPerserahan; }
            set { SetProperty(ref _noPerserahan, value); }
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
            // Unset preferences give empty strings, which keep the search command disabled.
            Pejabat = Preferences.Get("SelectedPejabat", "");
            Urusan = Preferences.Get("SelectedUrusan", "");
            NoPerserahan = Preferences.Get("SelectedNoPerserahan", "");

            IsBusy = false;
        }
        #endregion Refresh View Command

        private async void OnSearchCommand()
        {
            // Only the number is written back here; this class reads SelectedPejabat and
            // SelectedUrusan but never sets them.
            Preferences.Set("SelectedNoPerserahan",NoPerserahan);

            await Shell.Current.Navigation.PushAsync(new PerserahanResultPage(Pejabat, Urusan, NoPerserahan));
        }
    }
}

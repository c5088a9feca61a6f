/*
 * Adds an account from a two-field form. AddCommand is enabled only while NamaAkaun and NoAkaun
 * are both non-blank. Running it sends both values to CukaiService. An OK/SUCCESS reply closes the
 * page; any other reply shows an alert with the returned status and message.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using DalsaVo.Services;

namespace DalsaVo.ViewModels
{
    public class CukaiAddViewModel : BaseViewModel
    {
        private string _namaAkaun;
        private string _noAkaun;

        public CukaiAddViewModel()
        {
            AddCommand = new Command(OnAdd, ValidateAdd);
            // Every property change re-evaluates ValidateAdd, so the command turns on once both
            // fields have text and off again if either is cleared.
            PropertyChanged +=
                (_, __) => AddCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Whitespace-only input counts as blank, so spaces alone in either field keep the command
        /// disabled.
        /// </summary>
        private bool ValidateAdd()
        {
            return !string.IsNullOrWhiteSpace(_namaAkaun)
                && !string.IsNullOrWhiteSpace(_noAkaun); 
        }

        public string NamaAkaun
        {
            get => _namaAkaun;
            set => SetProperty(ref _namaAkaun, value);
        }

        public string NoAkaun
        {
            get => _noAkaun;
            set => SetProperty(ref _noAkaun, value);
        }

        public Command AddCommand { get; }

        /// <summary>
        /// Any exception from the service call or the response is shown, as the other handlers do.
        /// </summary>
        private async void OnAdd()
        {
            try
            {
                JObject response = await CukaiService.HttpAddAsync(NamaAkaun, NoAkaun);
                // A missing status or message reads as 'N/A' and so fails the check below.
                var status = response.GetValue("status") == null ? "N/A" : response.GetValue("status").ToString();
                var message = response.GetValue("message") == null ? "N/A" : response.GetValue("message").ToString();
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    // On success the page is popped with no alert shown.
                    await Shell.Current.Navigation.PopAsync();
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Add Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }
            }
            catch (Exception ex)
            {
                var result = "OnAdd Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", result, "OK");
            }
        }
    }
}

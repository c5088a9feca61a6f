/*
 * Backs the result page for one perserahan lookup. The constructor takes the pejabat, urusan and
 * number; the refresh command sends their codes to the service; and the outcome is exposed as a
 * status message and a colour name for binding. OnAppearing sets IsBusy, and RefreshData clears it
 * when it finishes, whatever the outcome.
 */
using DalsaVo.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class PerserahanResultViewModel : BaseViewModel
    {
        #region Data Members(Private)

        private string _pejabat;
        private string _urusan;
        private string _noPerserahan;

        private string _statusMessage;
        private string _statusColor;
        #endregion Data Members

        public PerserahanResultViewModel(string pejabat, string urusan, string noPerserahan)
        {
            Pejabat = pejabat;
            Urusan = urusan;
            NoPerserahan = noPerserahan;
        }

        #region Binnding Members(Public)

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
        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value); }
        }
        public string StatusColor
        {
            get { return _statusColor; }
            set { SetProperty(ref _statusColor, value); }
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

        private async void RefreshData()
        {
            // Only the text before the first hyphen is sent, trimmed: 'K01 - Name' gives 'K01'. A
            // value with no hyphen is sent whole.
            string[] strPejabat = Pejabat.Split(new[] { '-' }, 2);
            string[] strUrusan = Urusan.Split(new[] { '-' }, 2);
            string PEJABAT = strPejabat[0].Trim();
            string URUSAN = strUrusan[0].Trim();
            string NO_PERSERAHAN = NoPerserahan.Trim();

            // Defaults shown when the request throws or does not report OK/SUCCESS.
            string S_MESSAGE = "N/A";
            string S_COLOR = "LightGray";
            try
            {
                var data = await PerserahanResultService.HttpPerserahanAsync(PEJABAT, URUSAN, NO_PERSERAHAN);

                // A missing field becomes 'N/A', which fails the case-insensitive check below and
                // appears as such in the alert.
                string status = (data.GetValue("status") == null) ? "N/A" : data.GetValue("status").ToString();
                string message = (data.GetValue("message") == null) ? "N/A" : data.GetValue("message").ToString();

                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    // The result must look like 'CODE-text': the text after the first hyphen
                    // becomes the message, and the code picks the colour. 'R-text' gives message
                    // 'text' in Red. A result with no hyphen makes result[1] throw, so the catch
                    // shows an error and the defaults stay.
                    var result = ((JObject)data.GetValue("body")).GetValue("result").ToString().Split(new[] { '-' }, 2);
                    S_MESSAGE = result[1];
                    // Case-sensitive: B, R and X give Red; A and M give Orange; any other code,
                    // including an empty one, gives Green.
                    if (result[0].Equals("B") || result[0].Equals("R") || result[0].Equals("X"))
                    {
                        S_COLOR = "Red";
                    }
                    else if (result[0].Equals("A") || result[0].Equals("M"))
                    {
                        S_COLOR = "Orange";
                    }
                    else {
                        S_COLOR = "Green";
                    }
                }
                else
                {
                    await Shell.Current.DisplayAlert("Info", "Semakan Perserahan Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }
            }
            catch (Exception exp)
            {
                Debug.WriteLine("LoadPerserahanData Exception: - " + exp);
                await Shell.Current.DisplayAlert("Error", exp.Message, "OK");
            }

            // Set after the try/catch, so the view always receives a value, the defaults if the
            // lookup failed.
            StatusMessage = S_MESSAGE;
            StatusColor = S_COLOR;

            IsBusy = false;
        }
        #endregion Refresh View Command
    }
}

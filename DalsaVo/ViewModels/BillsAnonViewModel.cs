/*
 * Looks up one land account by the number given to the constructor, shows its tax and payment
 * details through bindable properties, and starts payment. A refresh runs RefreshDataAsync, which
 * clears every selection property, calls CukaiService.HttpSearchAsync and maps the returned cukai
 * object into a Cukai. It then copies that object's key values into the Selected properties.
 * IsBusy is cleared and HasLoaded set once the refresh ends, whatever its outcome. OnPayCommand
 * works on the SelectedAccount that a successful refresh has filled in, and picks an iOS or a
 * general payment page.
 */
using DalsaVo.Models;
using DalsaVo.Services;
using DalsaVo.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class BillsAnonViewModel : BaseViewModel
    {
        /// <summary>
        /// Search key sent to CukaiService on every refresh.
        /// </summary>
        private string _noAkaun;

        private string _searchMessage;
        /// <summary>
        /// HasAccount and NoAccount are kept as opposites: each refresh resets them to the
        /// no-account state, and only a successful search flips both.
        /// </summary>
        private bool _hasAccount;
        private bool _noAccount;
        /// <summary>
        /// False while a refresh runs; set to true after it ends, whether it succeeded, returned a
        /// failure message or hit an exception.
        /// </summary>
        private bool _hasLoaded;

        /// <summary>
        /// Account built by the last successful refresh, or null after a reset.
        /// </summary>
        private Cukai _selectedAccount;
        private string _selectedPgnhmNo;
        private string _selectedAccountNo;
        private string _selectedAccountName;
        private bool _selectedIsPaid;
        private string _selectedPaid;
        private bool _selectedIsUnpaid;
        private string _selectedUnpaid;

        public Command PayCommand { get; }

        public BillsAnonViewModel(string noAkaun)
        {
            NoAkaun = noAkaun;

            PayCommand = new Command(OnPayCommand);
        }

        public string NoAkaun
        {
            get => _noAkaun;
            set => SetProperty(ref _noAkaun, value);
        }

        public string SearchMessage
        {
            get => _searchMessage;
            set => SetProperty(ref _searchMessage, value);
        }
        public bool HasAccount
        {
            get => _hasAccount;
            set => SetProperty(ref _hasAccount, value);
        }

        public bool NoAccount
        {
            get => _noAccount;
            set => SetProperty(ref _noAccount, value);
        }

        public bool HasLoaded
        {
            get => _hasLoaded;
            set => SetProperty(ref _hasLoaded, value);
        }

        public Cukai SelectedAccount
        {
            get => _selectedAccount;
            set => SetProperty(ref _selectedAccount, value);
        }

        public string SelectedAccountNo
        {
            get => _selectedAccountNo;
            set => SetProperty(ref _selectedAccountNo, value);
        }

        public string SelectedPgnhmNo
        {
            get => _selectedPgnhmNo;
            set => SetProperty(ref _selectedPgnhmNo, value);
        }

        public string SelectedAccountName
        {
            get => _selectedAccountName;
            set => SetProperty(ref _selectedAccountName, value);
        }

        public bool SelectedIsPaid
        {
            get => _selectedIsPaid;
            set => SetProperty(ref _selectedIsPaid, value);
        }

        public string SelectedPaid
        {
            get => _selectedPaid;
            set => SetProperty(ref _selectedPaid, value);
        }

        public bool SelectedIsUnpaid
        {
            get => _selectedIsUnpaid;
            set => SetProperty(ref _selectedIsUnpaid, value);
        }

        public string SelectedUnpaid
        {
            get => _selectedUnpaid;
            set => SetProperty(ref _selectedUnpaid, value);
        }

        /// <summary>
        /// Marks the view model busy; RefreshDataAsync sets IsBusy back to false in its finally
        /// block.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
        }

        /// <summary>
        /// Created on first access and reused afterwards. The lambda starts RefreshDataAsync
        /// without awaiting it, so the command returns while the search is still running.
        /// </summary>
        private Command _refreshViewCommandAsync;

        public Command RefreshViewCommandAsync
        {
            get
            {
                return _refreshViewCommandAsync ?? (_refreshViewCommandAsync = new Command(() =>
                {
                    RefreshDataAsync();
                }));
            }
        }

        private async Task RefreshDataAsync()
        {
            // Waits one second before clearing anything, so the previous values stay on screen for
            // that time.
            await Task.Delay(1000);

            // Clearing everything first means a failed or throwing search leaves no values from an
            // earlier account behind.
            HasAccount = false;
            NoAccount = true;
            HasLoaded = false;

            SelectedAccount = null;
            SelectedPgnhmNo = null;
            SelectedAccountNo = null;
            SelectedAccountName = null;
            SelectedIsPaid = false;
            SelectedPaid = null;
            SelectedIsUnpaid = false;
            SelectedUnpaid = null;

            try
            {
                try
                {
                    JObject jsonData = await CukaiService.HttpSearchAsync(NoAkaun);

                    string _status = jsonData.GetValue("status") == null ? "N/A" : jsonData.GetValue("status").ToString();
                    string _message = jsonData.GetValue("message") == null ? "N/A" : jsonData.GetValue("message").ToString();

                    // The match is case-insensitive through ToUpper. A missing status or message
                    // became "N/A", fails this check and is then shown as SearchMessage.
                    if (_status.ToUpper().Equals("OK") && _message.ToUpper().Equals("SUCCESS"))
                    {
                        JObject _body = (JObject)jsonData.GetValue("body");

                        // The cukai object holds ca_-prefixed fields, and each missing one gets a
                        // default in the mapping below.
                        JObject _cukai = (JObject)_body.GetValue("cukai");

                        // Sets both the current thread's culture and the default for new threads
                        // to en-US, so Convert.ToDecimal parses a period as the decimal mark and
                        // "{0:#,0.#0}" groups with commas and always prints two decimals: 1234.5
                        // becomes "1,234.50".
                        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

                        // Missing text fields become "NA" and missing amounts "0.00", while a
                        // missing account number is replaced by a new GUID. PerihalStatusAkaun is
                        // "Active" only when ca_STATUS is exactly "D", otherwise "Inactive". A
                        // null or whitespace-only ca_FLAG_BAYAR means unpaid: FlagBayar "NA",
                        // "Unpaid", "Red", IsPaid false and IsUnpaid true. Any non-blank flag
                        // gives "Paid", "Green" and the reverse booleans. The RM strings prefix
                        // the formatted amount, so 2500 becomes "RM 2,500.00".
                        Cukai _account = new Cukai
                        {
                            NoAkaun = _cukai.GetValue("ca_NOAKAUN") == null ? Guid.NewGuid().ToString() : _cukai.GetValue("ca_NOAKAUN").ToString(),
                            NamaAkaun = "NA",
                            StatusAkaun = _cukai.GetValue("ca_STATUS") == null ? "NA" : _cukai.GetValue("ca_STATUS").ToString(),
                            PerihalStatusAkaun = _cukai.GetValue("ca_STATUS") == null ? "NA" : _cukai.GetValue("ca_STATUS").ToString().Equals("D") ? "Active" : "Inactive",
                            NoPgnhm = _cukai.GetValue("ca_PGNHM") == null ? "NA" : _cukai.GetValue("ca_PGNHM").ToString(),
                            Nama = _cukai.GetValue("ca_NAMA") == null ? "NA" : _cukai.GetValue("ca_NAMA").ToString(),
                            NoKP = _cukai.GetValue("ca_NOKP") == null ? "NA" : _cukai.GetValue("ca_NOKP").ToString(),
                            Email = "NA",
                            JumlahCukai = _cukai.GetValue("ca_JUMCUKAI") == null ? "0.00" : _cukai.GetValue("ca_JUMCUKAI").ToString(),
                            TahunSemasa = _cukai.GetValue("ca_TAHUN_SEMASA") == null ? "NA" : _cukai.GetValue("ca_TAHUN_SEMASA").ToString(),
                            FlagBayar = _cukai.GetValue("ca_FLAG_BAYAR") == null ? "NA" : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim().Length == 0 ? "NA" : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim(),
                            JumlahBayar = _cukai.GetValue("ca_JBAYAR") == null ? "0.00" : _cukai.GetValue("ca_JBAYAR").ToString(),
                            TarikhBayar = _cukai.GetValue("ca_TKH_BAYAR") == null ? "NA" : _cukai.GetValue("ca_TKH_BAYAR").ToString(),
                            NoResit = _cukai.GetValue("ca_NORESIT") == null ? "NA" : _cukai.GetValue("ca_NORESIT").ToString(),
                            TransId = "NA",
                            PaymentStatus = _cukai.GetValue("ca_FLAG_BAYAR") == null ? "Unpaid" : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim().Length == 0 ? "Unpaid" : "Paid",
                            PaymentColor = _cukai.GetValue("ca_FLAG_BAYAR") == null ? "Red" : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim().Length == 0 ? "Red" : "Green",
                            JumlahCukaiRM = _cukai.GetValue("ca_JUMCUKAI") == null ? "RM 0.00" : "RM " + string.Format("{0:#,0.#0}", Convert.ToDecimal(_cukai.GetValue("ca_JUMCUKAI"))),
                            JumlahBayarRM = _cukai.GetValue("ca_JBAYAR") == null ? "RM 0.00" : "RM " + string.Format("{0:#,0.#0}", Convert.ToDecimal(_cukai.GetValue("ca_JBAYAR"))),
                            IsPaid = _cukai.GetValue("ca_FLAG_BAYAR") == null ? false : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim().Length == 0 ? false : true,
                            IsUnpaid = _cukai.GetValue("ca_FLAG_BAYAR") == null ? true : _cukai.GetValue("ca_FLAG_BAYAR").ToString().Trim().Length == 0 ? true : false,
                        };

                        HasAccount = true;
                        NoAccount = false;

                        // The Selected properties copy the new account for binding. Amounts are
                        // formatted without the "RM " prefix, so the "0.00" default shows as
                        // "0.00".
                        SelectedAccount = _account;
                        SelectedPgnhmNo = SelectedAccount.NoPgnhm;

                        SelectedAccountNo = SelectedAccount.NoAkaun;
                        SelectedAccountName = SelectedAccount.NamaAkaun == null ? "N/A" : SelectedAccount.NamaAkaun;
                        SelectedIsPaid = SelectedAccount.IsPaid;
                        SelectedPaid = string.Format("{0:#,0.#0}", Convert.ToDecimal(SelectedAccount.JumlahBayar));
                        SelectedIsUnpaid = SelectedAccount.IsUnpaid;
                        SelectedUnpaid = string.Format("{0:#,0.#0}", Convert.ToDecimal(SelectedAccount.JumlahCukai));
                    }
                    else
                    {
                        // On a failure reply HasAccount and NoAccount keep their reset values, and
                        // only the server message is shown.
                        SearchMessage = _message;
                    }
                }
                catch (Exception _e)
                {
                    // Errors from the search, the JSON casts or the decimal conversions are shown
                    // as an alert rather than thrown out of the refresh.
                    string _msg = "RefreshDataAsync Exception: - " + _e.Message;

                    await Shell.Current.DisplayAlert("Exception", _msg, "OK");
                }
            }
            finally
            {
                // Runs even after an exception, once the alert has been dismissed, so the busy
                // state never stays set.
                IsBusy = false;
            }

            // Set only after the whole try block, so bindings see the loaded state once the final
            // values are in place.
            HasLoaded = true;
        }

        private async void OnPayCommand()
        {
            // Payment goes ahead only when the status is "D" in any letter case, the same value
            // that maps to "Active".
            if (SelectedAccount.StatusAkaun.ToUpper().Equals("D"))
            {
                // DisplayPromptAsync returns null on Cancel, and the email is asked for only when
                // a non-blank name was entered.
                string _fullName = await Shell.Current.DisplayPromptAsync("Full Name", "Please enter your full name", "OK", "Cancel");
                string _emailAddress = null;

                if (!string.IsNullOrWhiteSpace(_fullName))
                {
                    _emailAddress = await Shell.Current.DisplayPromptAsync("Email", "Please enter your email address", "OK", "Cancel", keyboard: Keyboard.Email);
                }

                // Both values must be non-blank; otherwise the command ends without any message.
                if (!string.IsNullOrWhiteSpace(_fullName) && !string.IsNullOrWhiteSpace(_emailAddress))
                {
                    // On iOS the payment is opened as a URL, with the name, email and account each
                    // URL-encoded as one path segment.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        string _url = "https://payment.landoffice.example/quit-rent/payment/mobile/" + HttpUtility.UrlEncode(_fullName) + "/" + HttpUtility.UrlEncode(_emailAddress) + "/" + HttpUtility.UrlEncode(SelectedAccount.NoPgnhm);

                        await Shell.Current.Navigation.PushAsync(new PaymentPageBasic(_url));
                    }
                    else
                    {
                        // Other platforms pass the raw name, email and account number to
                        // PaymentPage without URL encoding.
                        await Shell.Current.Navigation.PushAsync(new PaymentPage(_fullName, _emailAddress, SelectedAccount.NoPgnhm));
                    }
                }
            }
            else
            {
                // The alert shows the mapped label, which is "Inactive" or "NA" here.
                await Shell.Current.DisplayAlert("Error", "Account Status: " + SelectedAccount.PerihalStatusAkaun, "OK");
            }
        }
    }
}

/*
 * Drives the bills screen. It reads the session profile to set the HasSession/NoSession pair,
 * fetches the user's accounts from CukaiService, and turns each JSON record into a Cukai with
 * display-ready text. It then picks one account to show. RefreshViewCommandAsync runs
 * RefreshDataAsync, which clears every Selected* field, rebuilds them from the reply, clears
 * IsBusy and finally sets HasLoaded. The chosen account is the one whose number matches the
 * SelectedAccountNo preference, or else the first record. PayCommand reads SelectedAccount, so it
 * depends on a refresh having set it; LoginCommand pushes AuthPage.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using Xamarin.Forms;
using DalsaVo.Models;
using DalsaVo.Views;
using DalsaVo.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using System.Web;

namespace DalsaVo.ViewModels
{
    public class BillsViewModel : BaseViewModel
    {
        private Profile _sessionData;
        /// <summary>
        /// HasSession and NoSession are always set together as opposites so a view can bind either
        /// one; HasAccount and NoAccount follow the same pairing.
        /// </summary>
        private bool _hasSession;
        private bool _noSession;
        private Cukai _selectedAccount;
        /// <summary>
        /// Holds the first record of the latest fetch; it is the fallback when no record matches
        /// the saved account number.
        /// </summary>
        private Cukai _firstAccount;
        private String _selectedPgnhmNo;
        private String _selectedAccountNo;
        private String _selectedAccountName;
        private bool _selectedIsPaid;
        private String _selectedPaid;
        private bool _selectedIsUnpaid;
        private String _selectedUnpaid;
        private bool _hasAccount;
        private bool _noAccount;
        /// <summary>
        /// False while a refresh runs and true once it ends, whether the fetch succeeded, was
        /// rejected or threw.
        /// </summary>
        private bool _hasLoaded;

        public Command LoginCommand { get; }
        public Command PayCommand { get; }

        public BillsViewModel()
        {
            LoginCommand = new Command(OnLoginCommand);
            PayCommand = new Command(OnPayCommand);
        }

        public Profile SessionData
        {
            get => _sessionData;
            set => SetProperty(ref _sessionData, value);
        }

        public bool HasSession
        {
            get => _hasSession;
            set => SetProperty(ref _hasSession, value);
        }

        public bool NoSession
        {
            get => _noSession;
            set => SetProperty(ref _noSession, value);
        }

        public Cukai FirstAccount
        {
            get => _firstAccount;
            set => SetProperty(ref _firstAccount, value);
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

        /// <summary>
        /// LoadSessionData is async void, so this returns at its first await without waiting for
        /// the profile. IsBusy stays true until RefreshDataAsync clears it in its finally block;
        /// this method does not start that refresh itself.
        /// </summary>
        public void OnAppearing()
        {
            LoadSessionData();
            IsBusy = true;
        }

        private async void LoadSessionData()
        {
            // Starts from an empty Profile so that, if the fetch throws, the UserId check below
            // reads that profile rather than the previous session.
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

            // A null or empty UserId counts as no session.
            if (SessionData.UserId != null && SessionData.UserId.Length > 0)
            {
                HasSession = true;
                NoSession = false;
            }
            else
            {
                HasSession = false;
                NoSession = true;
            }

        }

        private Command _refreshViewCommandAsync;
        /// <summary>
        /// The command is created on first read and then reused. Its lambda calls RefreshDataAsync
        /// without awaiting, so the command returns at once; RefreshDataAsync catches its own
        /// exceptions and shows them in an alert.
        /// </summary>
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
            // Waits one second before touching any state.
            await Task.Delay(1000);
            HasLoaded = false;
            // Preferences.Get returns "" when nothing was saved, and the match step below treats
            // "" as no saved choice.
            SelectedAccountNo = Preferences.Get("SelectedAccountNo", "");
            //reset
            FirstAccount = null;
            SelectedAccount = null;
            SelectedPgnhmNo = null;
            SelectedAccountName = null;
            SelectedIsPaid = false;
            SelectedPaid = null;
            SelectedIsUnpaid = false;
            SelectedUnpaid = null;
            try
            {
                JObject jsonCukaiResponse = await CukaiService.HttpCukaiAsync();

                // A missing status or message becomes "N/A", which fails the success check and
                // appears in the failure alert.
                String status = jsonCukaiResponse.GetValue("status") == null ? "N/A" : jsonCukaiResponse.GetValue("status").ToString();
                String message = jsonCukaiResponse.GetValue("message") == null ? "N/A" : jsonCukaiResponse.GetValue("message").ToString();

                // Both comparisons ignore case because each side goes through ToUpper first.
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)jsonCukaiResponse.GetValue("body");
                    JArray user_akaun = (JArray)body.GetValue("penggunaAkauns");

                    // Counts records so that only the first one seeds FirstAccount.
                    int cntAcc = 0;
                    // Sets this thread's culture and the default of later threads to en-US so amounts
                    // format with a comma group and dot decimal, e.g. 1234.5 becomes "1,234.50".
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

                    foreach (JObject account in user_akaun)
                    {
                        // Missing fields get placeholders: "NA" for text, "0.00" or "RM 0.00" for
                        // amounts, and a fresh GUID for the account number, which differs on every
                        // refresh. A missing or blank CA_FLAG_BAYAR gives Unpaid, Red and IsPaid
                        // false; any other value gives Paid, Green and true. STATUSAKAUN "D" gives
                        // PerihalStatusAkaun "Active", any other value gives "Inactive", and a
                        // missing one gives "NA". Under the RM format, 5 becomes "RM 5.00".
                        Cukai tmpAccount = new Cukai()
                        {
                            NoAkaun = account.GetValue("AC_NOAKAUN") == null ? Guid.NewGuid().ToString() : account.GetValue("AC_NOAKAUN").ToString(),
                            NamaAkaun = account.GetValue("AC_NICKNAME") == null ? "NA" : account.GetValue("AC_NICKNAME").ToString(),
                            StatusAkaun = account.GetValue("STATUSAKAUN") == null ? "NA" : account.GetValue("STATUSAKAUN").ToString(),
                            PerihalStatusAkaun = account.GetValue("STATUSAKAUN") == null ? "NA" : account.GetValue("STATUSAKAUN").ToString().Equals("D") ? "Active" : "Inactive",
                            NoPgnhm = account.GetValue("AC_HAKMILIK") == null ? "NA" : account.GetValue("AC_HAKMILIK").ToString(),
                            Nama = account.GetValue("CA_NAMA") == null ? "NA" : account.GetValue("CA_NAMA").ToString(),
                            NoKP = account.GetValue("CA_NOKP") == null ? "NA" : account.GetValue("CA_NOKP").ToString(),
                            Email = account.GetValue("AC_EMAIL") == null ? "NA" : account.GetValue("AC_EMAIL").ToString(),
                            JumlahCukai = account.GetValue("JUMCUKAI") == null ? "0.00" : account.GetValue("JUMCUKAI").ToString(),
                            TahunSemasa = account.GetValue("CA_TAHUN_SEMASA") == null ? "NA" : account.GetValue("CA_TAHUN_SEMASA").ToString(),
                            FlagBayar = account.GetValue("CA_FLAG_BAYAR") == null ? "NA" : (account.GetValue("CA_FLAG_BAYAR").ToString().Trim().Length == 0 ? "NA" : account.GetValue("CA_FLAG_BAYAR").ToString().Trim()),
                            JumlahBayar = account.GetValue("JUMBAYAR") == null ? "0.00" : account.GetValue("JUMBAYAR").ToString(),
                            TarikhBayar = account.GetValue("CA_TKH_BAYAR") == null ? "NA" : account.GetValue("CA_TKH_BAYAR").ToString(),
                            NoResit = account.GetValue("CA_NORESIT") == null ? "NA" : account.GetValue("CA_NORESIT").ToString(),
                            TransId = account.GetValue("TRANSID") == null ? "NA" : account.GetValue("TRANSID").ToString(),
                            PaymentStatus = account.GetValue("CA_FLAG_BAYAR") == null ? "Unpaid" : (account.GetValue("CA_FLAG_BAYAR").ToString().Trim().Length == 0 ? "Unpaid" : "Paid"),
                            PaymentColor = account.GetValue("CA_FLAG_BAYAR") == null ? "Red" : (account.GetValue("CA_FLAG_BAYAR").ToString().Trim().Length == 0 ? "Red" : "Green"),
                            JumlahCukaiRM = account.GetValue("JUMCUKAI") == null ? "RM 0.00" : "RM " + String.Format("{0:#,0.#0}", Convert.ToDecimal(account.GetValue("JUMCUKAI"))),
                            JumlahBayarRM = account.GetValue("JUMBAYAR") == null ? "RM 0.00" : "RM " + String.Format("{0:#,0.#0}", Convert.ToDecimal(account.GetValue("JUMBAYAR"))),
                            IsPaid = (account.GetValue("CA_FLAG_BAYAR") == null ? false : (account.GetValue("CA_FLAG_BAYAR").ToString().Trim().Length == 0 ? false : true))
                        };
                        // Repeats the IsPaid test and negates it, so IsPaid and IsUnpaid are
                        // always opposite.
                        tmpAccount.IsUnpaid = !(account.GetValue("CA_FLAG_BAYAR") == null ? false : (account.GetValue("CA_FLAG_BAYAR").ToString().Trim().Length == 0 ? false : true));

                        // cntAcc is 0 only for the first record, so only that record lands here.
                        if (cntAcc < 1)
                        {
                            FirstAccount = tmpAccount;

                        }

                        // Every record is compared with the saved number, both sides trimmed. If
                        // several records match, the last one stays selected.
                        if (!SelectedAccountNo.Equals(""))
                        {
                            if (tmpAccount.NoAkaun.Trim().Equals(SelectedAccountNo.Trim()))
                            {
                                SelectedAccount = tmpAccount;
                                HasAccount=true;
                                NoAccount=false;
                            }

                        }
                        cntAcc = cntAcc + 1;
                    }

                    // With no saved number or no match, the first record is used. With an empty
                    // account list both stay null, and the else branch below reports no account.
                    if (SelectedAccount == null && FirstAccount != null)
                    {
                        SelectedAccount = FirstAccount;
                        HasAccount = true;
                        NoAccount = false;
                    }

                    if (SelectedAccount!=null)
                    {
                        // Copies the chosen account into flat bindable properties.
                        // SelectedAccountNo now takes the record's own number, which may differ in
                        // surrounding whitespace from the saved preference.
                        SelectedPgnhmNo = SelectedAccount.NoPgnhm;
                        SelectedAccountNo = SelectedAccount.NoAkaun;
                        SelectedAccountName = SelectedAccount.NamaAkaun == null ? "N/A": SelectedAccount.NamaAkaun;
                        SelectedIsPaid = SelectedAccount.IsPaid;
                        // Convert.ToDecimal parses the stored amount string with the current
                        // culture, which is en-US at this point. For example, "2500" parses as
                        // 2500 and is shown as "2,500.00".
                        SelectedPaid = String.Format("{0:#,0.#0}", Convert.ToDecimal(SelectedAccount.JumlahBayar));
                        SelectedIsUnpaid = SelectedAccount.IsUnpaid;
                        SelectedUnpaid = String.Format("{0:#,0.#0}", Convert.ToDecimal(SelectedAccount.JumlahCukai));
                    }
                    else
                    {
                        HasAccount=false;
                        NoAccount=true;
                    }
                }
                else
                {
                    // A rejected reply shows its status and message and leaves the cleared
                    // selection in place.
                    await Shell.Current.DisplayAlert("Info", "Load Favorite Account Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }

            }
            catch (Exception ex)
            {
                String exc = "RefreshDataAsync Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exc, "OK");
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the busy state always ends.
                IsBusy = false;
            }

            // Sits after the finally block, so it is reached after a caught exception too.
            HasLoaded = true;




        }


        /// <summary>
        /// Reads SelectedAccount as set by RefreshDataAsync. Only a StatusAkaun of "D", in any
        /// letter case, goes on to payment; any other status shows its PerihalStatusAkaun text
        /// instead.
        /// </summary>
        private async void OnPayCommand()
        {

            if (SelectedAccount.StatusAkaun.ToUpper().Equals("D"))
            {
                // On iOS, a full address is built whose last three path segments are the user
                // name, email and NoPgnhm. The name and email fall back to "NA" when they are not
                // saved in Preferences. Other platforms pass only NoPgnhm to PaymentPage.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // UrlEncode escapes characters such as '/', '@' and spaces so that each value
                    // stays a single path segment.
                    string UserFullname = HttpUtility.UrlEncode(Preferences.Get("UserFullname", "NA"));
                    string UserEmail = HttpUtility.UrlEncode(Preferences.Get("UserEmail", "NA"));
                    string NoPGNHM = HttpUtility.UrlEncode(SelectedAccount.NoPgnhm);
                    String PaymentSite = "https://payment.landoffice.example/quit-rent/payment/mobile/" + UserFullname + "/" + UserEmail + "/" + NoPGNHM;
                    await Shell.Current.Navigation.PushAsync(new PaymentPageBasic(PaymentSite));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new PaymentPage(SelectedAccount.NoPgnhm));
                }
            }
            else
            {
                await Shell.Current.DisplayAlert("Error", "Account Status: " + SelectedAccount.PerihalStatusAkaun, "OK");
            }
        }

        private async void OnLoginCommand()
        {
            await Shell.Current.Navigation.PushAsync(new AuthPage());
        }


    }

}

/*
 * Drives the list of saved accounts. OnAppearing starts a session check and raises IsBusy. The
 * load command clears Items, fetches the accounts from CukaiService and maps each JSON object to a
 * Cukai, with defaults for missing fields. Choosing an account, by a tap or through SelectedItem,
 * stores its NoAkaun in Preferences under SelectedAccountNo and moves to the BillsPage route.
 * HasSession and NoSession are set as opposites from the loaded profile's UserId.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Globalization;
using DalsaVo.Models;
using DalsaVo.Views;
using DalsaVo.Services;
using System;
using System.Threading.Tasks;

namespace DalsaVo.ViewModels
{
    public class CukaiViewModel : BaseViewModel
    {

        private Profile _sessionData;
        private bool _hasSession;
        private bool _noSession;

        public ObservableCollection<Cukai> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<Cukai> ItemTapped { get; }

        public CukaiViewModel()
        {
            Items = new ObservableCollection<Cukai>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            // Taps and SelectedItem changes both end in OnItemSelected.
            ItemTapped = new Command<Cukai>(OnItemSelected);
        }

        public Profile SessionData
        {
            get => _sessionData;
            set => SetProperty(ref _sessionData, value);
        }

        public bool HasSession
        {
            get { return _hasSession; }
            set { SetProperty(ref _hasSession, value); }
        }

        public bool NoSession
        {
            get { return _noSession; }
            set { SetProperty(ref _noSession, value); }
        }

        async Task ExecuteLoadItemsCommand()
        {
            // Raised here and cleared in finally, so it drops on success, failure and exception
            // alike.
            IsBusy = true;

            try
            {
                // Cleared before the request, so a failed or thrown load leaves the list empty
                // rather than stale.
                Items.Clear();

                var response = await CukaiService.HttpCukaiAsync();
                var status = response.GetValue("status") == null ? "N/A" : response.GetValue("status").ToString();
                var message = response.GetValue("message") == null ? "N/A" : response.GetValue("message").ToString();
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)response.GetValue("body");
                    // The accounts sit under body.penggunaAkauns; each element is cast to JObject
                    // in the loop.
                    JArray favAccounts = (JArray)body.GetValue("penggunaAkauns");
                    // Sets this thread's culture and the default for new threads, so the amounts
                    // below format as en-US whatever the device's culture.
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                    foreach (JObject fAccount in favAccounts)
                    {
                        // Each field falls back when its key is absent: NoAkaun to a new GUID so
                        // items stay distinct, amounts to '0.00', the rest to 'NA'.
                        // PerihalStatusAkaun is 'Active' only for STATUSAKAUN 'D' and 'Inactive'
                        // for any other value. Paid state, color and both flags depend only on
                        // whether CA_FLAG_BAYAR is present, not on its value. The RM amounts use
                        // '#,0.#0', e.g. JUMCUKAI 1500 gives 'RM 1,500.00'.
                        var item = new Cukai
                        {
                            //Cukai
                            NoAkaun = fAccount.GetValue("AC_NOAKAUN") == null ? Guid.NewGuid().ToString() : fAccount.GetValue("AC_NOAKAUN").ToString(),
                            NamaAkaun = fAccount.GetValue("AC_NICKNAME") == null ? "NA" : fAccount.GetValue("AC_NICKNAME").ToString(),
                            StatusAkaun = fAccount.GetValue("STATUSAKAUN") == null ? "NA" : fAccount.GetValue("STATUSAKAUN").ToString(),
                            PerihalStatusAkaun = fAccount.GetValue("STATUSAKAUN") == null ? "NA" : fAccount.GetValue("STATUSAKAUN").ToString().Equals("D") ? "Active" : "Inactive",
                            NoPgnhm = fAccount.GetValue("AC_HAKMILIK") == null ? "NA" : fAccount.GetValue("AC_HAKMILIK").ToString(),
                            Nama = fAccount.GetValue("CA_NAMA") == null ? "NA" : fAccount.GetValue("CA_NAMA").ToString(),
                            NoKP = fAccount.GetValue("CA_NOKP") == null ? "NA" : fAccount.GetValue("CA_NOKP").ToString(),
                            Email= fAccount.GetValue("AC_EMAIL") == null ? "NA" : fAccount.GetValue("AC_EMAIL").ToString(),
                            JumlahCukai = fAccount.GetValue("JUMCUKAI") == null ? "0.00" : fAccount.GetValue("JUMCUKAI").ToString(),
                            TahunSemasa = fAccount.GetValue("CA_TAHUN_SEMASA") == null ? "NA" : fAccount.GetValue("CA_TAHUN_SEMASA").ToString(),
                            FlagBayar = fAccount.GetValue("CA_FLAG_BAYAR") == null ? "NA" : fAccount.GetValue("CA_FLAG_BAYAR").ToString(),
                            JumlahBayar = fAccount.GetValue("JUMBAYAR") == null ? "0.00" : fAccount.GetValue("JUMBAYAR").ToString(),
                            TarikhBayar = fAccount.GetValue("CA_TKH_BAYAR") == null ? "NA" : fAccount.GetValue("CA_TKH_BAYAR").ToString(),
                            NoResit = fAccount.GetValue("CA_NORESIT") == null ? "NA" : fAccount.GetValue("CA_NORESIT").ToString(),
                            TransId = fAccount.GetValue("TRANSID") == null ? "NA" : fAccount.GetValue("TRANSID").ToString(),

                            PaymentStatus = fAccount.GetValue("CA_FLAG_BAYAR") == null ? "Unpaid" : "Paid",
                            PaymentColor = fAccount.GetValue("CA_FLAG_BAYAR") == null ? "Red" : "Green",
                            JumlahCukaiRM = fAccount.GetValue("JUMCUKAI") == null ? "RM 0.00" : "RM " + string.Format("{0:#,0.#0}", Convert.ToDecimal(fAccount.GetValue("JUMCUKAI"))),
                            JumlahBayarRM = fAccount.GetValue("JUMBAYAR") == null ? "RM 0.00" : "RM " + string.Format("{0:#,0.#0}", Convert.ToDecimal(fAccount.GetValue("JUMBAYAR"))),
                            IsPaid = fAccount.GetValue("CA_FLAG_BAYAR") == null ? false : true,
                            IsUnpaid = fAccount.GetValue("CA_FLAG_BAYAR") != null ? false : true,
                        };
                        Items.Add(item);
                    }
                }
                else
                {
                    // Shows the reply's status and message; either one reads 'N/A' when its key is
                    // missing.
                    await Shell.Current.DisplayAlert("Info", "Load Favorite Account Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }
            }
            catch (Exception ex)
            {
                var result = "ExecuteLoadItemsCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", result, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// LoadSessionData is async void and is not awaited, so IsBusy and SelectedItem are set
        /// before the profile arrives. Setting SelectedItem to null passes through OnItemSelected,
        /// which returns at once on null.
        /// </summary>
        public void OnAppearing()
        {
            LoadSessionData();
            IsBusy = true;
            SelectedItem = null;
        }

        private async void LoadSessionData()
        {
            // Starts from an empty Profile, so if the lookup throws, the check below still has an
            // object and ends in NoSession.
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
            // A session counts only when UserId is non-empty; both branches set HasSession and
            // NoSession as a pair.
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

        private Cukai _selectedItem;

        public Cukai SelectedItem
        {
            get => _selectedItem;
            // Every assignment, null included, stores the value and then calls OnItemSelected.
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        private async void OnItemSelected(Cukai item)
        {
            if (item == null)
                return;

            // For an item that had no AC_NOAKAUN, the value stored here is its generated GUID.
            Preferences.Set("SelectedAccountNo", item.NoAkaun);

            // Clears the navigation stack without animation first, then goes to the absolute
            // BillsPage route.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("//BillsPage");
        }
    }
}

/*
 * Loads the signed-in user's official order list from the account service and exposes it as a
 * bindable collection of Carian rows. OnAppearing first awaits the stored profile into SessionData
 * and only then raises IsBusy. This order matters because the load, run through LoadItemsCommand,
 * reads SessionData.UserId. ExecuteLoadItemsCommand clears Items, checks the response's status and
 * message, maps each record's type and status codes to a display label, formats the charge and
 * reports any failure in an alert. Both the tap command and the SelectedItem setter route to
 * OnItemSelected, which takes no action.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

using DalsaVo.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalsaVo.Services;

namespace DalsaVo.ViewModels
{
    /// <summary>
    /// View model for the official order history; identical to the personal view except that it
    /// requests orders of type "CR".
    /// </summary>
    public class HistoryRasmiViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs SessionData, whose UserId is sent with each order list request.
        /// </summary>
        private Profile _sessionData;
        private Carian _selectedItem;

        /// <summary>
        /// Created once in the constructor and then cleared and refilled in place, so bindings to
        /// this instance see every reload.
        /// </summary>
        public ObservableCollection<Carian> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<Carian> ItemTapped { get; }

        public HistoryRasmiViewModel()
        {
            Items = new ObservableCollection<Carian>();
            // Wraps the async load in a lambda so Command can run it; the method catches its own
            // errors.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            // A tap runs the same no-op handler that the SelectedItem setter calls.
            ItemTapped = new Command<Carian>(OnItemSelected);
        }

        public Profile SessionData
        {
            get => _sessionData;
            set => SetProperty(ref _sessionData, value);
        }

        async Task ExecuteLoadItemsCommand()
        {
            // Set at the start so a load started by the command alone also shows as busy until the
            // finally block clears it.
            IsBusy = true;

            try
            {
                // Clearing first means an error or a non-OK response leaves an empty list instead
                // of stale orders.
                Items.Clear();

                // "CR" selects the official orders; the mapping below handles both types whatever
                // the server returns.
                JObject apiJsonReq = await AccountService.HttpOrderListAsync("CR", SessionData.UserId);
                string apiJsonStatus = (apiJsonReq.GetValue("status") == null) ? "N/A" : apiJsonReq.GetValue("status").ToString();
                string apiJsonMessage = (apiJsonReq.GetValue("message") == null) ? "N/A" : apiJsonReq.GetValue("message").ToString();

                // Both status and message must match, ignoring case; a missing field becomes "N/A"
                // and so counts as a failure.
                if (apiJsonStatus.ToUpper().Equals("OK") && apiJsonMessage.ToUpper().Equals("SUCCESS"))
                {
                    // Assumes body is an object holding a permohonanCarians array; any other shape
                    // throws and is reported by the catch.
                    JArray OrderBody = (JArray)((JObject)apiJsonReq.GetValue("body")).GetValue("permohonanCarians");

                    // Sets this thread's culture and the default for new threads, so JumlahCajRM
                    // below formats as en-US.
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

                    // Each element is cast to JObject, so a non-object element throws and ends the
                    // loop; rows added before it stay in Items.
                    foreach (JObject jObject in OrderBody)
                    {
                        // An absent PC_JENIS gives an empty string, which matches neither type
                        // branch and yields "N/A".
                        string pcJenis = (jObject.GetValue("PC_JENIS") == null) ? "" : jObject.GetValue("PC_JENIS").ToString();
                        string pcStatusMohon = (jObject.GetValue("PC_STATUS_MOHON") == null) ? "" : jObject.GetValue("PC_STATUS_MOHON").ToString();
                        string pcStatusMohonDesc = "";

                        // "CS" orders have three states: 01 received, 02 cancelled or payment
                        // failed, 03 done.
                        if (pcJenis.Equals("CS"))
                        {
                            if (pcStatusMohon.Equals("01"))
                            {
                                pcStatusMohonDesc = "Pesanan Diterima";
                            }
                            else if (pcStatusMohon.Equals("02"))
                            {
                                pcStatusMohonDesc = "Batal/Gagal Pembayaran";
                            }
                            else if (pcStatusMohon.Equals("03"))
                            {
                                pcStatusMohonDesc = "Selesai";
                            }
                            else
                            {
                                pcStatusMohonDesc = "N/A";
                            }

                        }
                        else if (pcJenis.Equals("CR"))
                        {
                            // "CR" orders have more stages than "CS": 01 received, 02 cancelled or
                            // payment failed, 03 and 04 in process, 05 ready to collect, 06 done.
                            if (pcStatusMohon.Equals("01"))
                            {
                                pcStatusMohonDesc = "Pesanan Diterima";
                            }
                            else if (pcStatusMohon.Equals("02"))
                            {
                                pcStatusMohonDesc = "Batal/Gagal Pembayaran";
                            }
                            else if (pcStatusMohon.Equals("03") || pcStatusMohon.Equals("04"))
                            {
                                // Two codes share one label, so rows with "03" and "04" look the
                                // same in the list.
                                pcStatusMohonDesc = "Dalam Proses";
                            }
                            else if (pcStatusMohon.Equals("05"))
                            {
                                pcStatusMohonDesc = "Sedia Dipungut";
                            }
                            else if (pcStatusMohon.Equals("06"))
                            {
                                pcStatusMohonDesc = "Selesai";
                            }
                            else
                            {
                                pcStatusMohonDesc = "N/A";
                            }
                        }
                        else
                        {
                            // Any other type code, including an empty one, gives "N/A".
                            pcStatusMohonDesc = "N/A";
                        }

                        // Missing fields become empty strings; the charge falls back to "0.00".
                        Carian item = new Carian
                        {
                            IdPesanan = (jObject.GetValue("PC_ID_PESANAN") == null) ? "" : jObject.GetValue("PC_ID_PESANAN").ToString(),
                            NoPermohonan = (jObject.GetValue("PC_NO_PERMOHONAN") == null) ? "" : jObject.GetValue("PC_NO_PERMOHONAN").ToString(),
                            Transid = (jObject.GetValue("PC_TRANSID") == null) ? "" : jObject.GetValue("PC_TRANSID").ToString(),
                            Jenis = (jObject.GetValue("PC_JENIS") == null) ? "" : jObject.GetValue("PC_JENIS").ToString(),
                            JumlahCaj = (jObject.GetValue("PC_JUMLAH_CAJ") == null) ? "0.00" : jObject.GetValue("PC_JUMLAH_CAJ").ToString(),
                            TarikhMohon = (jObject.GetValue("PC_TARIKH_MOHON") == null) ? "" : jObject.GetValue("PC_TARIKH_MOHON").ToString(),
                            TarikhSerah = (jObject.GetValue("PC_TARIKH_SERAH") == null) ? "" : jObject.GetValue("PC_TARIKH_SERAH").ToString(),
                            StatusMohon = pcStatusMohonDesc,
                            Cawangan = (jObject.GetValue("PC_CAWANGAN") == null) ? "" : jObject.GetValue("PC_CAWANGAN").ToString(),
                            Penyampai = (jObject.GetValue("PC_PENYAMPAI") == null) ? "" : jObject.GetValue("PC_PENYAMPAI").ToString(),
                            HpPenyampai = (jObject.GetValue("PC_HP_PENYAMPAI") == null) ? "" : jObject.GetValue("PC_HP_PENYAMPAI").ToString(),
                            Nama = (jObject.GetValue("PC_NAMA") == null) ? "" : jObject.GetValue("PC_NAMA").ToString(),
                            NoId = (jObject.GetValue("PC_NO_ID") == null) ? "" : jObject.GetValue("PC_NO_ID").ToString(),
                            Alamat1 = (jObject.GetValue("PC_ALAMAT1") == null) ? "" : jObject.GetValue("PC_ALAMAT1").ToString(),
                            Alamat2 = (jObject.GetValue("PC_ALAMAT2") == null) ? "" : jObject.GetValue("PC_ALAMAT2").ToString(),
                            Alamat3 = (jObject.GetValue("PC_ALAMAT3") == null) ? "" : jObject.GetValue("PC_ALAMAT3").ToString(),
                            Poskod = (jObject.GetValue("PC_POSKOD") == null) ? "" : jObject.GetValue("PC_POSKOD").ToString(),
                            Negeri = (jObject.GetValue("PC_NEGERI") == null) ? "" : jObject.GetValue("PC_NEGERI").ToString(),
                            JumlahCajRM = (jObject.GetValue("PC_JUMLAH_CAJ") == null) ? "RM 0.00" : "RM " + String.Format("{0:#,0.#0}", Convert.ToDecimal(jObject.GetValue("PC_JUMLAH_CAJ")))

                        };
                        // JumlahCajRM uses the pattern #,0.#0 under en-US, so 1234.5 becomes "RM
                        // 1,234.50". A charge that Convert.ToDecimal cannot read throws before
                        // this Add, which skips that record and every record after it.
                        Items.Add(item);
                    }

                }
                else
                {
                    // Status and message appear as received, or as "N/A" where the field was
                    // absent.
                    string retStatus = "Status: " + apiJsonStatus;
                    string retMessage = "Message: " + apiJsonMessage;
                    await Shell.Current.DisplayAlert("Info", "Load History Failed!\n" + retStatus + "\n" + retMessage, "OK");
                }

            }
            catch (Exception ex)
            {
                // Catches network failures, casts that fail on an unexpected body shape and
                // unreadable charges; rows added before the error are not removed.
                string exResp = "ExecuteLoadItemsCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exResp, "OK");
            }
            finally
            {
                // Runs after success, after a failed response and after an exception, so the busy
                // state ends once the alert has been dismissed.
                IsBusy = false;
            }
        }

        /// <summary>
        /// IsBusy starts the bound refresh once LoadSessionData has finished, so UserId is ready.
        /// </summary>
        public async void OnAppearing()
        {
            await LoadSessionData();
            IsBusy = true;
            // Clearing the selection also calls OnItemSelected with null, which returns at once.
            SelectedItem = null;
        }

        private async Task LoadSessionData()
        {
            // Starts with an empty Profile so SessionData is never null if the store call fails.
            SessionData = new Profile();

            try
            {
                // If the store returns null, SessionData becomes null and the later
                // SessionData.UserId read throws inside the load, where its catch reports it.
                SessionData = await SessionDataStore.GetProfileAsync();
            }
            catch (Exception ex)
            {
                string exResp = "LoadSessionData Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exResp, "OK");
            }

        }

        public Carian SelectedItem
        {
            get => _selectedItem;
            set
            {
                // SetProperty stores the value before OnItemSelected runs, so the handler sees the
                // new selection.
                SetProperty(ref _selectedItem, value);
                // Runs on every set, including the null assigned in OnAppearing.
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// Selection has no action here.
        /// </summary>
        async void OnItemSelected(Carian item)
        {
            // Both ItemTapped and the SelectedItem setter reach this handler, so any behaviour
            // added here runs on either path.
            return;
        }
    }
}

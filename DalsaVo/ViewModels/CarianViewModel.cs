/*
 * Backs a lookup-and-pay screen. RefreshData reads the stored Pejabat, Urusan and NoPgnhm
 * selections and splits the first two into a code and a description. It then asks CarianService
 * for a Hakmilik status and then for a charge. The status reply sets IsValid, IsInvalid and
 * StatusMessage, and the charge reply sets Charge and ChargeRM. The charge is requested whatever
 * the status turned out to be. OnPayCommand later builds the payment draft from PejabatKod,
 * UrusanKod, NoPgnhm and Charge, so it relies on a refresh having filled them first.
 */
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Globalization;
using DalsaVo.Models;
using DalsaVo.Services;
using System;
using DalsaVo.Views;

namespace DalsaVo.ViewModels
{
    public class CarianViewModel : BaseViewModel
    {
        private string _pejabat;
        private string _pejabatKod;
        private string _pejabatPerihal;
        private string _urusan;
        private string _urusanKod;
        private string _urusanPerihal;
        private string _noPgnhm;
        private string _statusMessage;
        /// <summary>
        /// Every assignment in RefreshData sets _isValid and _isInvalid together, one true and the
        /// other false.
        /// </summary>
        private bool _isValid;
        private bool _isInvalid;
        /// <summary>
        /// _charge is the parsed amount that goes into the payment order; _chargeRM is only its
        /// display text.
        /// </summary>
        private decimal _charge;
        private string _chargeRM;
        private string _orderType;
        private string _repCode;
        private string _lawyerCode;

        public Command PayCommand { get; }

        public CarianViewModel()
        {
            PayCommand = new Command(OnPayCommand);
        }

        public string Pejabat
        {
            get => _pejabat;
            set => SetProperty(ref _pejabat, value);
        }

        public string PejabatKod
        {
            get => _pejabatKod;
            set => SetProperty(ref _pejabatKod, value);
        }

        public string PejabatPerihal
        {
            get => _pejabatPerihal;
            set => SetProperty(ref _pejabatPerihal, value);
        }

        public string Urusan
        {
            get => _urusan;
            set => SetProperty(ref _urusan, value);
        }

        public string UrusanKod
        {
            get => _urusanKod;
            set => SetProperty(ref _urusanKod, value);
        }

        public string UrusanPerihal
        {
            get => _urusanPerihal;
            set => SetProperty(ref _urusanPerihal, value);
        }

        public string NoPgnhm
        {
            get => _noPgnhm;
            set => SetProperty(ref _noPgnhm, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public bool IsInvalid
        {
            get => _isInvalid;
            set => SetProperty(ref _isInvalid, value);
        }

        public decimal Charge
        {
            get => _charge;
            set => SetProperty(ref _charge, value);
        }

        public string ChargeRM
        {
            get => _chargeRM;
            set => SetProperty(ref _chargeRM, value);
        }

        public string OrderType
        {
            get => _orderType;
            set => SetProperty(ref _orderType, value);
        }

        public string RepCode
        {
            get => _repCode;
            set => SetProperty(ref _repCode, value);
        }

        public string LawyerCode
        {
            get => _lawyerCode;
            set => SetProperty(ref _lawyerCode, value);
        }

        /// <summary>
        /// Only raises IsBusy; RefreshData lowers it again at its end.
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
                // Created on first read and then cached, so every binding gets the same Command
                // instance.
                return _refreshViewCommand ?? (_refreshViewCommand = new Command(() =>
                {
                    RefreshData();
                }));
            }
        }

        /// <summary>
        /// Runs as async void from the command, so nothing awaits it; errors from the two requests
        /// are caught below and shown as alerts.
        /// </summary>
        private async void RefreshData()
        {
            // Each of the three selections defaults to an empty string when nothing is saved under
            // its key.
            Pejabat = Preferences.Get("SelectedPejabat", "");
            Urusan = Preferences.Get("SelectedUrusan", "");
            NoPgnhm = Preferences.Get("SelectedNoPgnhm", "");

            // Parsing
            string[] pejabatArray = Pejabat.Split(new[] { '-' }, 2);
            // A split limit of 2 cuts only at the first dash, so 'K01 - Office - East' gives code
            // 'K01' and description 'Office - East'; the stored value must contain a dash, or
            // index 1 does not exist.
            PejabatKod = pejabatArray[0].Trim();
            PejabatPerihal = pejabatArray[1].Trim();

            string[] urusanArray = Urusan.Split(new[] { '-' }, 2);
            // Same split for the transaction selection, e.g. 'CSHSB - text' gives UrusanKod
            // 'CSHSB' and UrusanPerihal 'text'.
            UrusanKod = urusanArray[0].Trim();
            UrusanPerihal = urusanArray[1].Trim();

            // Start as not valid with "N/A". Only the single accepted code below switches IsValid
            // on, so a failed or thrown status check leaves no earlier result standing.
            IsValid = false;
            IsInvalid = true;
            StatusMessage = "N/A";

            try
            {
                // 1. Verify HmStatus
                var response = await CarianService.HttpStatusAsync(PejabatKod, UrusanKod, NoPgnhm);
                // A missing status or message becomes 'N/A', which then fails the OK/SUCCESS test
                // below instead of failing on a null.
                var status = response.GetValue("status") == null ? "N/A" : response.GetValue("status").ToString();
                var message = response.GetValue("message") == null ? "N/A" : response.GetValue("message").ToString();
                // ToUpper makes the reply check case-insensitive, so 'ok' and 'Success' pass; the
                // hmstatus codes below are compared exactly.
                if (status.ToUpper().Equals("OK") && message.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)response.GetValue("body");
                    var hmstatus = body.GetValue("status") == null ? "N/A" : body.GetValue("status").ToString();

                    // These four transaction codes accept status 'B' as valid, and every other
                    // code accepts 'D'. For example CSHSB with 'D' reports BATAL and stays
                    // invalid, while another code with 'D' gives OK.
                    if (UrusanKod.Equals("CSHSB") || UrusanKod.Equals("CSHMB") || UrusanKod.Equals("CRHMB") || UrusanKod.Equals("CRHSB"))
                    {
                        if (hmstatus.Equals("B"))
                        {
                            IsValid = true;
                            IsInvalid = false;
                            StatusMessage = "OK";
                        }
                        else if (hmstatus.Equals("T"))
                        {
                            StatusMessage = "TIDAK WUJUD";
                        }
                        else if (hmstatus.Equals("D") || hmstatus.Equals("X"))
                        {
                            StatusMessage = "BATAL";
                        }
                        else if (hmstatus.Equals("S"))
                        {
                            StatusMessage = "BERMASALAH";
                        }
                        else if (hmstatus.Equals(NoPgnhm))
                        {
                            // Reached when the returned status equals the NoPgnhm that was sent.
                            StatusMessage = "TELAH BRSMBNG KE ...";
                        }
                        else
                        {
                            // Any other code is shown as it came back, e.g. 'Z' gives 'STATUS
                            // HAKMILIK: Z'.
                            StatusMessage = "STATUS HAKMILIK: " + hmstatus;
                        }
                    }
                    else
                    {
                        if (hmstatus.Equals("D"))
                        {
                            IsValid = true;
                            IsInvalid = false;
                            StatusMessage = "OK";
                        }
                        else if (hmstatus.Equals("T"))
                        {
                            StatusMessage = "TIDAK WUJUD";
                        }
                        else if (hmstatus.Equals("D") || hmstatus.Equals("X"))
                        {
                            StatusMessage = "BATAL";
                        }
                        else if (hmstatus.Equals("S"))
                        {
                            StatusMessage = "BERMASALAH";
                        }
                        else if (hmstatus.Equals(NoPgnhm))
                        {
                            StatusMessage = "TELAH BRSMBNG KE ...";
                        }
                        else
                        {
                            StatusMessage = "STATUS HAKMILIK: " + hmstatus;
                        }
                    }
                }
                else
                {
                    // A failed reply only alerts: the flags keep the not-valid defaults set above,
                    // and the charge request still runs.
                    await Shell.Current.DisplayAlert("Info", "Verify Hakmilik Status Failed!\nStatus: " + status + "\nMessage: " + message, "OK");
                }

                // 2. Charge
                var responseCharge = await CarianService.HttpChargeAsync(PejabatKod, UrusanKod, NoPgnhm);
                // As above, a missing status or message reads as 'N/A' and fails the check.
                var statusCharge = responseCharge.GetValue("status") == null ? "N/A" : responseCharge.GetValue("status").ToString();
                var messageCharge = responseCharge.GetValue("message") == null ? "N/A" : responseCharge.GetValue("message").ToString();
                if (statusCharge.ToUpper().Equals("OK") && messageCharge.ToUpper().Equals("SUCCESS"))
                {
                    JObject body = (JObject)responseCharge.GetValue("body");
                    var charge = body.GetValue("charge") == null ? "N/A" : body.GetValue("charge").ToString();

                    // Sets this thread's culture and the default for new threads, so the dotted
                    // charge below parses and formats as en-US whatever the device's culture.
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                    // If the body has no charge the text is 'N/A', which Convert.ToDecimal cannot
                    // parse, so control jumps to the catch and its exception alert.
                    Charge = Convert.ToDecimal(charge);
                    // The format '#,0.#0' groups thousands and keeps two decimals, e.g. 1234.5
                    // gives 'RM 1,234.50' and 0.5 gives 'RM 0.50'.
                    ChargeRM = charge == null ? "RM 0.00" : "RM " + string.Format("{0:#,0.#0}", Charge);
                }
                else
                {
                    // Charge and ChargeRM are not reset on this path, so they keep whatever an
                    // earlier refresh set; Charge starts at 0.
                    await Shell.Current.DisplayAlert("Info", "Get Charge Failed!\nStatus: " + statusCharge + "\nMessage: " + messageCharge, "OK");
                }
            }
            catch (Exception ex)
            {
                // One handler covers both requests, so an exception in the status step skips the
                // charge step entirely.
                await Shell.Current.DisplayAlert("Exception", "Verify Hakmilik Status Exception: " + ex.Message, "OK");
            }

            // Placed after the try/catch, so a handled failure still clears the busy state.
            IsBusy = false;
        }

        /// <summary>
        /// Builds the draft from the state RefreshData left behind. The decimal Charge is sent, not
        /// the ChargeRM text.
        /// </summary>
        private async void OnPayCommand()
        {
            try
            {
                // The profile supplies the buyer's name and email for the draft.
                var profile = await SessionDataStore.GetProfileAsync();

                var order = new JObject
                {
                    {"pgnhm", NoPgnhm},
                    {"caj", Charge}
                };

                // skht_orders is an array holding a single order, for this NoPgnhm and its charge.
                var arrayOrder = new JArray();
                arrayOrder.Add(order);

                // OrderType, RepCode and LawyerCode are sent as they stand. Nothing in this class
                // assigns them, so they carry whatever was set through their public setters, or
                // null.
                var draft = new JObject
                {
                    {"skht_buyer_name", profile.UserFullname},
                    {"skht_buyer_email", profile.UserEmail},
                    {"skht_order_type", OrderType},
                    {"skht_buyer_rep_code", RepCode},
                    {"skht_buyer_lawyer_code", LawyerCode},
                    {"skht_pejabat", PejabatKod},
                    {"skht_urusan", UrusanKod},
                    {"skht_orders", arrayOrder}
                };

                // Closes the top modal page first and then opens the payment page with the same
                // draft: iOS gets PaymentPageBasic and other platforms get PaymentPage.
                await Shell.Current.Navigation.PopModalAsync();
                if (Device.RuntimePlatform.Equals(Device.iOS))
                {
                    await Shell.Current.Navigation.PushAsync(new PaymentPageBasic(draft));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new PaymentPage(draft));
                }
            }
            catch (Exception ex)
            {
                // Covers the profile lookup, the modal pop and the push alike.
                await Shell.Current.DisplayAlert("Exception", "Payment Processing Exception: " + ex.Message, "OK");
            }
        }
    }
}

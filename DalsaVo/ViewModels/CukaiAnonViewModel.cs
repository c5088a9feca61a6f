/*
 * Lets a user without a session pay or search by NoAkaun. Both commands share ValidatePay, so both
 * are enabled only while NoAkaun is non-blank; FullName and Email are optional. On iOS, Pay builds
 * a payment URL from the three values and opens PaymentPageBasic with it, while other platforms
 * pass the raw values to PaymentPage. Search opens BillsAnonPage for the NoAkaun.
 */
using Xamarin.Forms;
using System.Web;
using DalsaVo.Views;

namespace DalsaVo.ViewModels
{
    public class CukaiAnonViewModel : BaseViewModel
    {
        private string _fullName;
        private string _email;
        private string _noAkaun;

        public Command PayCommand { get; }
        public Command SearchCommand { get; }

        public CukaiAnonViewModel()
        {
            PayCommand = new Command(OnPay, ValidatePay);
            SearchCommand = new Command(OnSearch, ValidatePay);
            // One handler per command; each handler refreshes its own command's enabled state on
            // any property change.
            PropertyChanged +=
                (_, __) => PayCommand.ChangeCanExecute();
            PropertyChanged +=
                (_, __) => SearchCommand.ChangeCanExecute();
        }

        private bool ValidatePay()
        {
            return !string.IsNullOrWhiteSpace(_noAkaun);
        }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string NoAkaun
        {
            get => _noAkaun;
            set => SetProperty(ref _noAkaun, value);
        }

        private async void OnPay()
        {
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {

                // Each value is URL-encoded before it goes into a path segment, so a space becomes
                // '+' and a '/' is escaped instead of adding a segment.
                string fullNameEncoded = HttpUtility.UrlEncode(FullName);
                string emailEncoded = HttpUtility.UrlEncode(Email);
                string noAkaunEncoded = HttpUtility.UrlEncode(NoAkaun);

                var url = "https://payment.landoffice.example/quit-rent/payment/mobile/" + fullNameEncoded + "/" + emailEncoded + "/" + noAkaunEncoded;
                await Shell.Current.Navigation.PushAsync(new PaymentPageBasic(url));
            }
            else
            {
                // Other platforms get the values unencoded; PaymentPage takes them directly.
                await Shell.Current.Navigation.PushAsync(new PaymentPage(FullName, Email, NoAkaun));
            }
        }

        private async void OnSearch()
        {
            await Shell.Current.Navigation.PushAsync(new BillsAnonPage(NoAkaun));
        }
    }
}

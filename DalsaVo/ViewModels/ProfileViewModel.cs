/*
 * Drives the profile page. On refresh it loads the stored session profile and switches between
 * signed-in and signed-out layouts. Its commands log in, log out, change password, delete the
 * account, compose feedback email or open the About modal. A session counts as present only when
 * UserId is non-null and non-empty. Logout clears the stored profile and then calls OnAppearing,
 * which sets IsBusy again, the same state the page enters when it appears.
 */
using DalsaVo.Models;
using DalsaVo.Services;
using DalsaVo.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        #region Data Members(Private)

        private Profile _sessionData;

        /// <summary>
        /// RefreshData sets these two to opposite values in both of its branches.
        /// </summary>
        private bool _hasSession;
        private bool _noSession;

        /// <summary>
        /// Start when signed in and Center when signed out, chosen in RefreshData.
        /// </summary>
        private LayoutOptions _verticalOptions;
        #endregion Data Members(Private)

        public ProfileViewModel()
        {
            LoginCommand = new Command(OnLoginCommand);
            LogoutCommand = new Command(OnLogoutCommand);
            FeedbackCommand = new Command(OnFeedbackCommand);
            ChangeCommand = new Command(OnChangeCommand);
            DeleteCommand = new Command(OnDeleteCommand);
            AboutCommand = new Command(OnAboutCommand);
        }

        #region BINNDING PROPERTIES
        public Profile SessionData
        {
            get { return _sessionData; }
            set { SetProperty(ref _sessionData, value); }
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
        public LayoutOptions VerticalOptions
        {
            get { return _verticalOptions; }
            set { SetProperty(ref _verticalOptions, value); }
        }
        #endregion BINNDING PROPERTIES

        #region FUNCTIONS
        public void OnAppearing()
        {
            IsBusy = true;
        }
        #endregion FUNCTIONS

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

        private async void RefreshData()
        {
            // Reset first, so a load that throws leaves a fresh Profile instead of the previous
            // user's data.
            SessionData = new Profile();
            try
            {
                SessionData = await SessionDataStore.GetProfileAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("LoadSessionData Exception: - " + ex);
                var s = "LoadSessionData Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", s, "OK");
            }

            // An empty UserId counts as no session, the same as null.
            if (SessionData.UserId != null && SessionData.UserId.Length > 0)
            {
                HasSession = true;
                NoSession = false;
                VerticalOptions = LayoutOptions.Start;
            }
            else
            {
                HasSession = false;
                NoSession = true;
                VerticalOptions = LayoutOptions.Center;
            }

            // Cleared only after the layout properties are set, whether or not loading succeeded.
            IsBusy = false;
        }
        #endregion Refresh View Command

        public Command LoginCommand { get; }
        public Command LogoutCommand { get; }
        public Command FeedbackCommand { get; }
        public Command ChangeCommand { get; }
        public Command DeleteCommand { get; }
        public Command AboutCommand { get; }

        #region HANDLER
        private async void OnLoginCommand()
        {
            await Shell.Current.Navigation.PushAsync(new AuthPage());
        }
        /// <summary>
        /// Nothing happens unless the user confirms. OnAppearing runs even when clearing the
        /// profile threw, so IsBusy is set in either case.
        /// </summary>
        private async void OnLogoutCommand()
        {
            if (await Shell.Current.DisplayAlert("Confirmation", "Are you sure to logout?", "Yes", "No"))
            {
                try
                {
                    await SessionDataStore.UnsetProfileAsync();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("OnLogoutCommand Exception: - " + ex);
                    var s = "OnLogoutCommand Exception: - " + ex.Message;
                    await Shell.Current.DisplayAlert("Exception", s, "OK");
                }
                OnAppearing();
            }
        }
        private async void OnFeedbackCommand()
        {
            string email = "feedback@agency.example";
            string subject = "DalsaVo Feedback";
            // The signature comes from the current SessionData; any null name, email or phone adds
            // nothing to the concatenated text.
            string body = "Dear DalsaVo" + "\r\n" + "\r\n" + "---Write Your Feedback Here---" + "\r\n" + "\r\n" + "Regards," + "\r\n" + SessionData.UserFullname + "\r\n" + SessionData.UserEmail + "\r\n" + SessionData.UserNoTel;

            var recipients = new List<string>();
            recipients.Add(email);

            await SendEmail(subject, body, recipients);
        }
        /// <summary>
        /// FeatureNotSupportedException is caught first, for devices without email support. Every
        /// other exception gets the same kind of alert under a different prefix.
        /// </summary>
        private async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };

                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException exp)
            {
                Debug.WriteLine("SendEmail FeatureNotSupportedException: - " + exp.Message);
                var s = "SendEmail FeatureNotSupportedException: - " + exp.Message;
                await Shell.Current.DisplayAlert("Exception", s, "OK");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("SendEmail Exception: - " + ex.Message);
                var s = "SendEmail Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", s, "OK");
            }
        }
        private async void OnChangeCommand()
        {
            await Shell.Current.Navigation.PushAsync(new ChangePasswordPage());
        }
        /// <summary>
        /// The confirmation only opens DeletePage with the user's email; nothing is deleted here.
        /// </summary>
        private async void OnDeleteCommand()
        {
            if (await Shell.Current.DisplayAlert("Confirmation", "Are you sure to delete this account?", "Yes", "No"))
            {
                await Shell.Current.Navigation.PushAsync(new DeletePage(SessionData.UserEmail));
            }
        }
        /// <summary>
        /// Pushed as a modal, unlike the other pages, which go on the navigation stack.
        /// </summary>
        private async void OnAboutCommand()
        {
            await Shell.Current.Navigation.PushModalAsync(new AboutModalPage());
        }
        #endregion HANDLER
    }
}

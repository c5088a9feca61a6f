/*
 * Drives the home page. LoadSessionData reads the stored profile and derives the greeting and the
 * HasSession/NoSession flags from it. ExecuteLoadItemsCommand fills Items with news entries from
 * NewsService. OnAppearing starts the session load without awaiting it and sets IsBusy, which a
 * bound refresh view uses to run LoadItemsCommand. Selecting or tapping a news entry pushes a
 * NewsFullPage for its id.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using DalsaVo.Models;
using DalsaVo.Services;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalsaVo.Views;

namespace DalsaVo.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private Profile _sessionData;
        /// <summary>
        /// HasSession and NoSession are always set together as opposites, so the view can bind
        /// visibility to either one.
        /// </summary>
        private bool _hasSession;
        private bool _noSession;
        private string _displayFullname;
        private News _selectedItem;

        public ObservableCollection<News> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<News> ItemTapped { get; }

        public HomeViewModel()
        {
            Items = new ObservableCollection<News>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<News>(OnItemSelected);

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

        public string DisplayFullname
        {
            get => _displayFullname;
            set => SetProperty(ref _displayFullname, value);
        }


        public void OnAppearing()
        {
            // LoadSessionData is async void, so this call returns at its first await and the
            // session fields are filled after IsBusy has been set.
            LoadSessionData();

            IsBusy = true;
        }


        private async void LoadSessionData()
        {
            // Set first so that, if GetProfileAsync throws, the check below runs against this
            // empty profile instead of an earlier one.
            SessionData = new Profile();

            try
            {
                SessionData = await SessionDataStore.GetProfileAsync();
            }
            catch(Exception ex)
            {
                string exResp = "LoadSessionData Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exResp, "OK");
            }

            // A null or empty UserId counts as no session: "" shows "Guest", while any non-empty
            // id shows the profile's UserFullname.
            if ((SessionData.UserId != null) && (SessionData.UserId.Length > 0))
            {

                HasSession = true;
                NoSession = false;
                DisplayFullname = SessionData.UserFullname;
            }
            else
            {
                HasSession = false;
                NoSession = true;
                DisplayFullname = "Guest";
            }

        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Cleared first, so a failed request leaves an empty list rather than stale
                // entries.
                Items.Clear();

                JArray apiJsonArray = await NewsService.HttpNewsAsync();

                foreach (JObject jObject in apiJsonArray)
                {
                    // A missing BR_ID becomes "NA" and a missing title or content becomes "N/A".
                    // The thumbnail URL is the fixed news path plus that same id and "/thumbnail",
                    // so an entry without an id points at the NA path.
                    News item = new News
                    {
                        BrId = (jObject.GetValue("BR_ID") == null) ? "NA" : jObject.GetValue("BR_ID").ToString(),
                        BrTitle = (jObject.GetValue("BR_TITLE") == null) ? "N/A" : jObject.GetValue("BR_TITLE").ToString(),
                        BrContent = (jObject.GetValue("BR_CONTENT") == null) ? "N/A" : jObject.GetValue("BR_CONTENT").ToString(),
                        ThumbnailUrl = "https://e.landoffice.example/node/mobile/news/" + ((jObject.GetValue("BR_ID") == null) ? "NA" : jObject.GetValue("BR_ID").ToString()) + "/thumbnail"
                    };
                        Items.Add(item);
                    }

            }
            catch (Exception ex)
            {
                string exResp = "ExecuteLoadItemsCommand Exception: - " + ex.Message;
                await Shell.Current.DisplayAlert("Exception", exResp, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public News SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        async void OnItemSelected(News item)
        {

            // SelectedItem calls this on every set, including when it is cleared to null, which
            // must not navigate.
            if (item == null)
                return;

            // This will push the NewsFullPage onto the navigation stack
            await Shell.Current.Navigation.PushAsync(new NewsFullPage(item.BrId));

        }

    }

}

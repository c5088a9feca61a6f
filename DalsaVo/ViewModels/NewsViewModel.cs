/*
 * Fills Items with news entries from NewsService for a list page and pushes NewsFullPage for the
 * entry the user picks. OnAppearing only sets IsBusy, which a bound refresh view uses to run
 * LoadItemsCommand; no session data is read here.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using DalsaVo.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalsaVo.Services;
using DalsaVo.Views;

namespace DalsaVo.ViewModels
{
    public class NewsViewModel : BaseViewModel
    {
        private News _selectedItem;

        public ObservableCollection<News> Items { get; }
        public Command LoadItemsCommand { get; }
        public Command<News> ItemTapped { get; }

        public NewsViewModel()
        {
            Items = new ObservableCollection<News>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            ItemTapped = new Command<News>(OnItemSelected);
        }

        public void OnAppearing()
        {
            IsBusy = true;
        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Cleared before the request, so a failed call leaves the list empty.
                Items.Clear();

                // Each element must be a JSON object; otherwise the foreach cast throws and the
                // catch block shows the exception alert.
                JArray apiJsonArray = await NewsService.HttpNewsAsync();

                foreach (JObject jObject in apiJsonArray)
                {
                    // A missing BR_ID gives "NA" both as BrId and in the thumbnail URL; a missing
                    // title or content gives "N/A".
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
                // Resets the busy flag whatever the outcome, so the refresh indicator stops.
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

            // Clearing SelectedItem to null routes here too and must not open a page.
            if (item == null)
                return;

            // This will push the NewsFullPage onto the navigation stack
            await Shell.Current.Navigation.PushAsync(new NewsFullPage(item.BrId));

        }


    }
}

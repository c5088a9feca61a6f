using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    /// <summary>
    /// The list page that every "kod - perihal" picker shares: it loads its service's items, filters
    /// them with the service's GetSearchResults as the search box changes, and a tap stores the
    /// chosen item under the preference key that its readers read, then goes back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPage : ContentPage
    {
        readonly string preferenceKey;
        readonly Func<Task<List<string>>> load;
        readonly Func<string, List<string>, List<string>> search;
        List<string> items = new List<string>();

        public ListPage(string title, string PreferenceKey, Func<Task<List<string>>> Load, Func<string, List<string>, List<string>> Search)
        {
            InitializeComponent();
            titleLabel.Text = title;
            preferenceKey = PreferenceKey;
            load = Load;
            search = Search;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                items = await load();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Exception", "Load List Exception: " + ex.Message, "OK");
            }
            itemsView.ItemsSource = search(searchBar.Text, items);
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            itemsView.ItemsSource = search(e.NewTextValue, items);
        }

        async void Item_Tapped(object sender, EventArgs e)
        {
            Preferences.Set(preferenceKey, (string)((BindableObject)sender).BindingContext);
            await Navigation.PopAsync();
        }
    }
}

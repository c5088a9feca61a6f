/*
 * Binds a new ItemsViewModel and keeps it in a field so that OnAppearing can call the view model's
 * OnAppearing each time the page shows.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel _viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new ItemsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

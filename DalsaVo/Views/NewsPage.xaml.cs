/*
 * Binds a new NewsViewModel once and calls its OnAppearing every time the page shows, including
 * returns from pushed pages.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class NewsPage : ContentPage
    {
        NewsViewModel _viewModel;

        public NewsPage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new NewsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

/*
 * Xamarin.Forms page that builds its view model once, makes it the binding context, and hands each
 * appearance of the page to that view model.
 */
using DalsaVo.Models;
using DalsaVo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryRasmiPage : ContentPage
    {
        private HistoryRasmiViewModel _viewModel;
        public HistoryRasmiPage()
        {
            InitializeComponent();

            // The field keeps the same instance that bindings use, so OnAppearing reaches the
            // bound view model.
            BindingContext = _viewModel = new HistoryRasmiViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

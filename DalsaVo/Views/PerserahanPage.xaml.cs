/*
 * Page code-behind that clears three saved selection preferences when built, binds a
 * PerserahanViewModel, forwards each appearance to it, and pushes list pages for picking a pejabat
 * or urusan.
 */
using DalsaVo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class PerserahanPage : ContentPage
    {
        private PerserahanViewModel _viewModel;

        public PerserahanPage()
        {
            InitializeComponent();
            // Empty strings reset any earlier selection before the view model is created.
            Preferences.Set("SelectedPejabat", "");
            Preferences.Set("SelectedUrusan", "");
            Preferences.Set("SelectedNoPerserahan", "");
            BindingContext = _viewModel = new PerserahanViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the view model can refresh.
            _viewModel.OnAppearing();
        }

        private async void PejabatButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PejabatListPage(1, ""));
        }

        private async void UrusanButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UrusanListPage(1, ""));
        }
    }
}

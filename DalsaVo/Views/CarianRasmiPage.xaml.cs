/*
 * A Xamarin.Forms search page whose buttons push picker pages for Pejabat, Peguam, Urusan and
 * Hakmilik, while a typed NoPgnhm value is saved to Preferences under "SelectedNoPgnhm". The
 * constructor empties four Preferences selection keys before creating the view model. Each time
 * the page appears, the view model's OnAppearing runs. The Pejabat and Urusan pickers are chosen
 * by the view model's IsWakil flag and the session's UserRepCode.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalsaVo.ViewModels;
using Xamarin.Essentials;
using DalsaVo.Models;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarianRasmiPage : ContentPage
    {
        CarianRasmiViewModel _viewModel;
        public CarianRasmiPage()
        {
            InitializeComponent();

            // Empties values left by an earlier visit before the view model is constructed.
            Preferences.Set("SelectedPejabat", "");
            Preferences.Set("SelectedPeguam", "");
            Preferences.Set("SelectedUrusan", "");
            Preferences.Set("SelectedNoPgnhm", "");

            BindingContext = _viewModel = new CarianRasmiViewModel();

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        private async void PejabatButton_Clicked(object sender, EventArgs e)
        {
            // When IsWakil is set, the Ulasan list type is used with the user's rep code.
            // Otherwise the Semua type is used with an empty code.
            if (_viewModel.IsWakil)
            {
                await Navigation.PushAsync(new PejabatListPage(PejabatListPage.PejabatType.UlasanPejabat, _viewModel.SessionData.UserRepCode));
            }
            else
            {
                await Navigation.PushAsync(new PejabatListPage(PejabatListPage.PejabatType.SemuaPejabat, ""));
            }
        }

        private async void PeguamButton_Clicked(object sender, EventArgs e)
        {
            // Unlike the other pickers, this ignores IsWakil and always passes the rep code.
            await Navigation.PushAsync(new PeguamListPage(PeguamListPage.PeguamType.UlasanPeguam, _viewModel.SessionData.UserRepCode));
        }

        private async void UrusanButton_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.IsWakil)
            {
                await Navigation.PushAsync(new UrusanListPage(UrusanListPage.UrusanType.UlasanUrusan, _viewModel.SessionData.UserRepCode));
            }
            else
            {
                await Navigation.PushAsync(new UrusanListPage(UrusanListPage.UrusanType.SemuaUrusan, ""));
            }
        }

        private async void HakmilikButton_Clicked(object sender, EventArgs e)
        {
            // Pushes through Shell.Current's navigation stack rather than this page's own
            // Navigation.
            await Shell.Current.Navigation.PushAsync(new HakmilikPage("2"));
        }

        private void NoPgnhmEditor_Completed(object sender, EventArgs e)
        {
            var search = ((Editor)sender).Text;
            // Saved only when Completed fires, so text left without completing the editor is not
            // stored.
            Preferences.Set("SelectedNoPgnhm", search);
        }

        private async void HistoryToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new HistoryRasmiPage());
        }
    }
}

/*
 * Clears four selection keys in Preferences, binds a CarianPersendirianViewModel and pushes a list
 * page for each selector button. The Pejabat and Urusan buttons pick the list mode from IsWakil:
 * mode 3 with the session's UserRepCode when true, otherwise mode 2 with an empty code.
 */
using DalsaVo.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarianPersendirianPage : ContentPage
    {
        CarianPersendirianViewModel _viewModel;

        public CarianPersendirianPage()
        {
            InitializeComponent();

            // These keys are reset each time the page is constructed, so a new page starts with
            // empty selections; this page writes back only SelectedNoPgnhm.
            Preferences.Set("SelectedPejabat", "");
            Preferences.Set("SelectedPeguam", "");
            Preferences.Set("SelectedUrusan", "");
            Preferences.Set("SelectedNoPgnhm", "");

            BindingContext = _viewModel = new CarianPersendirianViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model's OnAppearing also runs when a pushed list page is popped and this
            // page shows again.
            _viewModel.OnAppearing();
        }

        private async void PejabatButton_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.IsWakil)
            {
                await Navigation.PushAsync(new PejabatListPage(3, _viewModel.SessionData.UserRepCode));
            }
            else
            {
                await Navigation.PushAsync(new PejabatListPage(2, ""));
            }
        }

        private async void PeguamButton_Clicked(object sender, EventArgs e)
        {
            // Unlike the Pejabat and Urusan buttons, this always passes mode 3 and the rep code,
            // whatever IsWakil is.
            await Navigation.PushAsync(new PeguamListPage(3, _viewModel.SessionData.UserRepCode));
        }

        private async void UrusanButton_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.IsWakil)
            {
                await Navigation.PushAsync(new UrusanListPage(3, _viewModel.SessionData.UserRepCode));
            }
            else
            {
                await Navigation.PushAsync(new UrusanListPage(2, ""));
            }
        }

        private async void HakmilikButton_Clicked(object sender, EventArgs e)
        {
            // Pushes through Shell.Current's navigation stack, not this page's own Navigation.
            await Shell.Current.Navigation.PushAsync(new HakmilikPage("1"));
        }

        private void NoPgnhmEditor_Completed(object sender, EventArgs e)
        {
            // The text is saved only when the editor raises Completed, so edits made without
            // completing are not saved.
            string selectedNoPgnhm = ((Editor)sender).Text;
            Preferences.Set("SelectedNoPgnhm", selectedNoPgnhm);
        }

        private async void HistoryToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new HistoryPersendirianPage());
        }
    }
}

/*
 * Modal page that clears five saved selection preferences when built, then binds a new
 * HakmilikViewModel that it notifies each time the page appears. Its close button pops the modal,
 * and its Daerah button pushes a DaerahListPage whose arguments depend on the view model's IsWakil
 * flag.
 */
namespace DalsaVo.Views
{
    using DalsaVo.ViewModels;
    using DalsaVo.Utilities;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HakmilikModalPage : ContentPage
    {
        HakmilikViewModel _viewModel;

        public HakmilikModalPage()
        {
            InitializeComponent();

            // Runs before the view model is created, so each new page starts with these five
            // stored selections empty.
            Preferences.Set("SelectedDaerah", "");
            Preferences.Set("SelectedMukim", "");
            Preferences.Set("SelectedJenisHakmilik", "");
            Preferences.Set("SelectedNoHakmilik", "");
            Preferences.Set("SelectedNoPgnhm", "");
           
                BindingContext = _viewModel = new HakmilikViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Hands every appearance of the page on to the view model.
            _viewModel.OnAppearing();
        }

        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void DaerahButton_Clicked(object sender, EventArgs e)
        {
            // With IsWakil true, the list gets 3 and the session's UserRepCode; otherwise it gets
            // 2 and an empty string.
            if (_viewModel.IsWakil == true)
            {
                await Navigation.PushModalAsync(new DaerahListPage(3, _viewModel.SessionData.UserRepCode));
            }
            else
            {
                await Navigation.PushModalAsync(new DaerahListPage(2, ""));
            }
        }

    }
}

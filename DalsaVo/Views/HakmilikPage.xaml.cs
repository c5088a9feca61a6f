/*
 * A page that clears five selection keys in Preferences when it is built, binds to a
 * HakmilikViewModel and passes OnAppearing on to it. Its buttons push list pages for Daerah, Mukim
 * and Jenis Hakmilik. The Daerah and Jenis Hakmilik pages get a mode number chosen from the view
 * model's IsWakil flag and from whether the requester string is "1". The typed title number is
 * saved to Preferences when its editor completes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;
using DalsaVo.ViewModels;

namespace DalsaVo.Views
{
    public partial class HakmilikPage : ContentPage
    {
        /// <summary>
        /// The handlers read IsWakil and SessionData from this view model, which is also the
        /// BindingContext.
        /// </summary>
        HakmilikViewModel _viewModel;
        string requester;

        public HakmilikPage(string Requester)
        {
            InitializeComponent();
            requester = Requester;
            // Empties the selection keys on every construction, so values stored during an earlier
            // visit do not remain.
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
            _viewModel.OnAppearing();
        }

        /// <summary>
        /// Pops the modal stack, so this page must be shown with a modal push for this to close it.
        /// </summary>
        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Modes: IsWakil with requester "1" gives 3, other IsWakil cases give 5, requester "1"
        /// without IsWakil gives 2, and any other case gives 4. Only the IsWakil modes get the
        /// UserRepCode; the others get an empty string.
        /// </summary>
        async void DaerahButton_Clicked(object sender, EventArgs e)
        {
            if(_viewModel.IsWakil)
            {
                if(requester.Equals("1"))
                {
                    await Navigation.PushAsync(new DaerahListPage(3, _viewModel.SessionData.UserRepCode));
                }
                else
                {
                    await Navigation.PushAsync(new DaerahListPage(5, _viewModel.SessionData.UserRepCode));
                }
            }
            else
            {
                if(requester.Equals("1"))
                {
                    await Navigation.PushAsync(new DaerahListPage(2, ""));
                }
                else
                {
                    await Navigation.PushAsync(new DaerahListPage(4, ""));
                }
            }
        }

        async void MukimButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MukimListPage());
        }

        /// <summary>
        /// Chooses the mode and rep code exactly as DaerahButton_Clicked does.
        /// </summary>
        async void JenisHakmilikButton_Clicked(object sender, EventArgs e)
        {
            if(_viewModel.IsWakil)
            {
                if(requester.Equals("1"))
                {
                    await Navigation.PushAsync(new JenisHakmilikListPage(3, _viewModel.SessionData.UserRepCode));
                }
                else
                {
                    await Navigation.PushAsync(new JenisHakmilikListPage(5, _viewModel.SessionData.UserRepCode));
                }
            }
            else
            {
                if(requester.Equals("1"))
                {
                    await Navigation.PushAsync(new JenisHakmilikListPage(2, ""));
                }
                else
                {
                    await Navigation.PushAsync(new JenisHakmilikListPage(4, ""));
                }
            }
        }

        /// <summary>
        /// Text is saved only when the editor raises Completed, so text typed without completing is
        /// not stored.
        /// </summary>
        private void NoHakmilikEditor_Completed(object sender, EventArgs e)
        {
            string output = ((Editor)sender).Text;
            Preferences.Set("SelectedNoHakmilik", output);
        }
    }
}

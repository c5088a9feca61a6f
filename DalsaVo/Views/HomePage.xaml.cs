/*
 * Binds a HomeViewModel, forwards each appearance to it, and on four button clicks pushes a
 * freshly created page onto the navigation stack.
 */
using DalsaVo.ViewModels;
using System;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class HomePage : ContentPage
    {
        HomeViewModel _viewModel;

        public HomePage()
        {
            InitializeComponent();

            BindingContext = _viewModel = new HomeViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after every return from a pushed page too, not only on the first showing.
            _viewModel.OnAppearing();
        }

        /// <summary>
        /// An async void event handler, so an exception from PushAsync is not returned to the
        /// button that raised the click.
        /// </summary>
        async void CarianPersendirianButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CarianPersendirianPage());
        }

        async void CarianRasmiButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CarianRasmiPage());
        }

        async void PerserahanButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PerserahanPage());
        }

        async void CukaiButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CukaiAnonPage());
        }
    }
}

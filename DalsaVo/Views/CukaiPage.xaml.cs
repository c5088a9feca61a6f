/*
 * A Xamarin.Forms page bound to a CukaiViewModel, which it tells when the page appears, and whose
 * add button opens CukaiAddPage only while the view model reports a session.
 */
using System;
using Xamarin.Forms;

using DalsaVo.Models;
using DalsaVo.ViewModels;

namespace DalsaVo.Views
{
    public partial class CukaiPage : ContentPage
    {
        CukaiViewModel _viewModel;

        public CukaiPage()
        {
            InitializeComponent();
            // The field and BindingContext hold one instance, so the handlers below act on the
            // bound view model.
            BindingContext = _viewModel= new CukaiViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        async void AddButton_Clicked(object sender, EventArgs e)
        {
            // Without a session, the click does nothing.
            if (_viewModel.HasSession)
            {
                await Navigation.PushAsync(new CukaiAddPage());
            }
        }

    }
}

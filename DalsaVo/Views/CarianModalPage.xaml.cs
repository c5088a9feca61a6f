/*
 * Modal page that stores the order type, rep code and lawyer code it was opened with, and copies
 * them onto its view model each time it appears; the close button dismisses it.
 */
using DalsaVo.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarianModalPage : ContentPage
    {
        CarianViewModel _viewModel;
        private string orderType;
        private string repCode;
        private string lawyerCode;
        public CarianModalPage(string OrderType, string RepCode, string LawyerCode)
        {
            InitializeComponent();
            orderType = OrderType;
            repCode = RepCode;
            lawyerCode = LawyerCode;
            BindingContext = _viewModel = new CarianViewModel();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model's own OnAppearing runs before the three codes are assigned, so it
            // sees only what those properties held beforehand.
            _viewModel.OnAppearing();
            _viewModel.OrderType = orderType;
            _viewModel.RepCode = repCode;
            _viewModel.LawyerCode = lawyerCode;
        }
        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // Pops the top modal page off the stack.
            await Navigation.PopModalAsync();
        }
    }
}

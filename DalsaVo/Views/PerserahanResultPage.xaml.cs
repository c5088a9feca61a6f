/*
 * Passes the three search values unchanged to a PerserahanResultViewModel created once with the
 * page, and calls its OnAppearing on each appearance, so every showing works with the same three
 * values.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class PerserahanResultPage : ContentPage
    {
        PerserahanResultViewModel _viewModel;

        public PerserahanResultPage(string Pejabat, string Urusan, string NoPerserahan)
        {
            InitializeComponent();
            BindingContext = _viewModel = new PerserahanResultViewModel(Pejabat, Urusan, NoPerserahan);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

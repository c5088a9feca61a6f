/*
 * Inflates its XAML and binds it to a new NewItemViewModel.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class NewItemPage : ContentPage
    {
        public NewItemPage()
        {
            InitializeComponent();
            BindingContext = new NewItemViewModel();
        }
    }
}

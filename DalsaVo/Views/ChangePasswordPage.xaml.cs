/*
 * Inflates its XAML and binds it to a new ChangePasswordViewModel; the page holds no logic of its
 * own.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class ChangePasswordPage : ContentPage
    {
        public ChangePasswordPage()
        {
            InitializeComponent();
            BindingContext = new ChangePasswordViewModel();
        }
    }
}

/*
 * Builds the page from its XAML markup, then binds it to a new AuthViewModel.
 */
using Xamarin.Forms;
using DalsaVo.ViewModels;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DalsaVo.Views
{
    public partial class AuthPage : ContentPage
    {
        public AuthPage()
        {
            InitializeComponent();
            
            // Each page instance gets its own view model.
            BindingContext = new AuthViewModel();
        }
    }
}

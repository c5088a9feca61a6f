/*
 * Loads the page's XAML layout, then binds it to a new AuthViewModel for each page instance.
 */
namespace DalsaVo.Views
{
    public partial class AuthModalPage : Xamarin.Forms.ContentPage
    {
        public AuthModalPage()
        {
            InitializeComponent();
            BindingContext = new DalsaVo.ViewModels.AuthViewModel();
        }
    }
}

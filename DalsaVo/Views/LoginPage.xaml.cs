/*
 * Inflates its XAML and sets no binding context in code.
 */
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}

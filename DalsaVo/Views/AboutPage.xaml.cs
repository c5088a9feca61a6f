/*
 * Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Loads the markup; named elements are unset before this call.
            InitializeComponent();
        }
    }
}

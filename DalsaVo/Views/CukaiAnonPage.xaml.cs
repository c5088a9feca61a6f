/*
 * Builds the page from its XAML, then gives it a new CukaiAnonViewModel to bind to.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CukaiAnonPage : ContentPage
    {
		public CukaiAnonPage()
		{
			InitializeComponent();
			// Each page instance creates its own view model.
			this.BindingContext = new CukaiAnonViewModel();
		}
    }
}

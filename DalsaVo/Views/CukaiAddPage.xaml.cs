/*
 * Builds the page from its compiled XAML and gives it its own new view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalsaVo.ViewModels;
namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CukaiAddPage : ContentPage
    {
        public CukaiAddPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = new CukaiAddViewModel();
        }
    }
}

/*
 * Displays a single news item whose page content comes from a view model built from the given
 * identifier.
 */
using DalsaVo.Models;
using DalsaVo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFullPage : ContentPage
    {
        
        public NewsFullPage(string brId)
        {
            InitializeComponent();

            // The XAML bindings on this page read from this view model.
            BindingContext = new NewsFullViewModel(brId);
            
        }
    }
}

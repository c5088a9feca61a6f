/*
 * Inflates its XAML and binds it to a new ItemDetailViewModel; no other code.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class ItemDetailPage : ContentPage
    {
        public ItemDetailPage()
        {
            InitializeComponent();
            BindingContext = new ItemDetailViewModel();
        }
    }
}

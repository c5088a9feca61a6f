/*
 * Page that builds its own view model, binds to it, and notifies that view model whenever the page
 * appears.
 */
using DalsaVo.ViewModels;
using Xamarin.Forms;

namespace DalsaVo.Views {
    
    
    public partial class HistoryPersendirianPage : ContentPage {
        
        private HistoryPersendirianViewModel _viewModel;
        
        public HistoryPersendirianPage() {
            InitializeComponent();
            // The same instance serves as the binding source and receives the appearance calls.
            BindingContext = _viewModel = new HistoryPersendirianViewModel();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}

namespace DalsaVo.Views {
    
    
    public partial class HistoryPersendirianPage : global::Xamarin.Forms.ContentPage {
        
        private global::DalsaVo.ViewModels.HistoryPersendirianViewModel _viewModel;
        
        public HistoryPersendirianPage() {
            this.InitializeComponent();
            // The same instance serves as the XAML binding source and receives OnAppearing, so the
            // list, refresh state and tap command all share one view model.
            this.BindingContext = _viewModel = new DalsaVo.ViewModels.HistoryPersendirianViewModel();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            // Runs on every return to the page, after base.OnAppearing, so the view model can
            // reload its state.
            _viewModel.OnAppearing();
        }
    }
}

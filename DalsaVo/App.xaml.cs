/*
 * Creates the shared app: registers MockDataStore with DependencyService and shows AppShell. On
 * start it runs the platform's version check, VersionApple on iOS and VersionAndroid on every
 * other platform.
 */
using DalsaVo.Services;
using DalsaVo.Utilities;
using Xamarin.Forms;

namespace DalsaVo
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            DependencyService.Register<MockDataStore>();
            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                VersionApple.Init();
            }
            else
            {
                VersionAndroid.Init();
            }
        }
    }
}

using Android.App;
using Android.Content.PM;
using Android.OS;

namespace DalsaVo.Droid
{
    /// <summary>
    /// The Android start: Xamarin.Essentials and Xamarin.Forms are set up, then the shared App
    /// loads. It builds only with Xamarin.Android.
    /// </summary>
    [Activity(Label = "DalsaVo", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}

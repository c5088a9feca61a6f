/*
 * Backs the about screen: it sets the page title and exposes two commands, one opening a fixed web
 * page in the system browser and one moving to the login page by absolute Shell route.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://aka.ms/xamarin-quickstart"));
            LoginCommand = new Command(OnLoginCommand);
        }

        public ICommand OpenWebCommand { get; }
        public Command LoginCommand { get; }

        private async void OnLoginCommand(object obj)
        {
            await Shell.Current.GoToAsync($"//LoginPage");
        }
    }
}

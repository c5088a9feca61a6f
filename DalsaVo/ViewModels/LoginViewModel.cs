using System;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using DalsaVo.Services;
using DalsaVo.Views;

namespace DalsaVo.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public Command LoginCommand { get; }

        public LoginViewModel()
        {
            LoginCommand = new Command(OnLoginClicked);
        }

        /// <summary>
        /// Navigates without any credential check.
        /// </summary>
        async void OnLoginClicked(object obj)
        {
            // Prefixing with `//` switches to a different navigation stack instead of pushing to the active one
            await Shell.Current.GoToAsync("//AboutPage");
        }
    }
}

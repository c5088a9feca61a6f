/*
 * Backs a modal page whose close button removes it by popping the top page off the modal
 * navigation stack.
 */
using System;
using Xamarin.Forms;

namespace DalsaVo.Views
{
    public partial class AboutModalPage : ContentPage
    {
        public AboutModalPage()
        {
            InitializeComponent();
        }

        async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // Assumes the page was shown modally; otherwise no modal page is on the stack to
            // remove.
            await Navigation.PopModalAsync();
        }
    }
}

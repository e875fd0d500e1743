/*
 * Code-behind for the UV index page: sets the header, hides the navigation bar, and gives the view
 * model a delegate that toggles the change-location button, plus the zipcode validator element.
 */
using TelleDex.Models;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UVIndexPage : ContentPage
    {
        public UVIndexPage()
        {
            InitializeComponent();
            Header.HeadingLabelText = "UV Index";
            NavigationPage.SetHasNavigationBar(this, false);

            // The BindingContext is expected to be set by InitializeComponent, so this cast must
            // come after that call.
            var viewModel = (ViewModels.UVIndexViewModel)BindingContext;
            viewModel.ChangeLocationDelegate = ChangeLocationPressed;
            viewModel.ZipcodeValidator = zipcodeValidator;
            ImgBack.BindingContext = new ViewModels.BackButtonViewModel(this, ImgBack);

        }

        private async void ChangeLocationPressed()
        {
            // Fading out before hiding, and showing before fading in, lets each 250 ms animation
            // be seen.
            if (this.ChangeLocationButton.IsVisible)
            {
                await this.ChangeLocationButton.FadeTo(0, 250);
                this.ChangeLocationButton.IsVisible = false;
            }
            else
            {
                this.ChangeLocationButton.IsVisible = true;
               await this.ChangeLocationButton.FadeTo(1, 250);
            }

        }
    }
}

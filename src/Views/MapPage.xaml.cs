/*
 * Page that stacks a header, a back icon, a map and a footer, all built in code. SetDataModel then
 * geocodes a contact string through the Google geocoding web service and pins the result on the
 * shared map field, so the constructor must run first. Tapping the pin offers to open directions
 * to that address. A failed lookup leaves the map at its starting region.
 */
using System;
using System.Net.Http;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

using TelleDex.Helpers;
using TelleDex.ViewModels;
using TelleDex.Models;
using Newtonsoft.Json;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        Map map;
        public MapPage()
        {
            // The map starts at fixed coordinates with a 0.3-mile radius until a geocoded address
            // moves it.
            map = new Map(MapSpan.FromCenterAndRadius(new Position(37, -122), Distance.FromMiles(.3)))
            {
                IsShowingUser = false,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            NavigationPage.SetHasNavigationBar(this, false);

            // Header view
            var headerView = new HeaderView();
            headerView.HeadingLabelText = "Find a Dermatologist";

            // Spacing is zero, so the -40 top margin lifts the icon up over the bottom of the
            // header.
            var backImage = new Image
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Source = "back_icon.png",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, -40, 0, 0),
            };
            backImage.BindingContext = new BackButtonViewModel(this, backImage);

            // Content view
            var contentStackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    headerView,
                    backImage,
                    map,
                    new FooterView
                    {
                        Margin = new Thickness(0, 10, 0, 0)
                    }
                }
            };

            Content = contentStackLayout;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The pin appears only after the
        /// HTTP request finishes.
        /// </summary>
        public async void SetDataModel(DermProfile model, string contactStr)
        {
            // Logic for handling the pin and maps
            string url = $"https://maps.googleapis.com/maps/api/geocode/json?address={contactStr}";
            GoogleMapApiResponseObject addressObj = null;
            using (var client = new HttpClient())
            {
                // A null result is treated as a failed request and leaves addressObj null.
                var json = await client.TryGetStringAsync(url);
                if (json != null)
                {
                    addressObj = JsonConvert.DeserializeObject<GoogleMapApiResponseObject>(json);
                }
            }
            // A missing response or any status other than "OK" ends the method quietly, with no
            // pin added.
            if (addressObj == null || !addressObj.status.Equals("OK", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // Only the first geocoding result is used.
            var location = addressObj.results.First().geometry?.location;
            if (location == null)
            {
                return;
            }
            var position = new Position(location.lat, location.lng);
            var locationPin = new Pin
            {
                Position = position,
                Label = model.DisplayName,
                Address = addressObj.results?.First().formatted_address,
            };
            locationPin.Clicked += async (object o, EventArgs e) =>
            {
                // The address is read when the pin is tapped. EscapeDataString turns "12 Main St"
                // into "12%20Main%20St" for the directions URL.
                bool answer = await DisplayAlert("Navigation", "Do you want to navigate to " + locationPin.Address + "?", "Yes", "No");
                if (answer)
                    Device.OpenUri(new Uri($"https://www.google.com/maps/dir//{Uri.EscapeDataString(locationPin.Address)}"));
            };
            map.Pins.Add(locationPin);
            // Zooms to a 1-mile radius centered on the new pin.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMiles(1.0)));
        }

    }
}

/*
 * Covers the Find a Dermatologist flow: the search form, its results, the profile details, its map
 * and a favorite that persists across restarts. Search fills the form inside one phone.Do, presses
 * Search and returns whatever page is then on top. Callers therefore tell success (a
 * FindDermResultsPage) from failure (the form still on top). OpenFirstResultNearNewYork builds on
 * Search by selecting the first result, which pushes FindDermDetailsPage. Stored favorites are
 * read back through the static App.StorageHelper.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TelleDex.Host;
using TelleDex.Models;
using TelleDex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace TelleDex.Tests
{
    public class FindDermTests
    {
        /// <summary>
        /// A null state or specialty clears that picker's selection; city and zip are set exactly
        /// as given, empty strings included.
        /// </summary>
        static Page Search(Phone phone, string city, string state, string zip, string specialty = null)
        {
            var form = phone.Top;
            phone.Do(() =>
            {
                form.FindByName<Entry>("EntryCity").Text = city;
                form.FindByName<Picker>("StatePicker").SelectedItem = state;
                form.FindByName<Entry>("EntryZipCode").Text = zip;
                form.FindByName<Picker>("SpecialtyPicker").SelectedItem = specialty;
            });
            // Press clicks the first button labelled Search among the form's logical descendants.
            phone.Press(form, "Search");
            return phone.Top;
        }

        static FindDermDetailsPage OpenFirstResultNearNewYork(Phone phone)
        {
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            var results = (FindDermResultsPage)Search(phone, "New York", "New York", "10001");
            var list = results.FindByName<ListView>("ResultsListView");
            // Setting SelectedItem is what opens the details; the cast below fails if any other
            // page ends up on top.
            phone.Do(() => list.SelectedItem = results.DataModel[0]);
            return (FindDermDetailsPage)phone.Top;
        }

        [Fact]
        public void SearchListsOnlyDermatologistsWithinTheRadiusAndClearResetsTheForm()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            var form = phone.Top;
            // Five radius choices, with index 2 (25 miles) selected by default; Clear must restore
            // that index.
            Assert.Equal(new[] { "5 miles", "10 miles", "25 miles", "50 miles", "100 miles" }, form.FindByName<Picker>("RadiusPicker").Items);
            Assert.Equal(2, form.FindByName<Picker>("RadiusPicker").SelectedIndex);
            Assert.Contains("New Jersey", form.FindByName<Picker>("StatePicker").Items);
            Assert.Contains("Pediatric Dermatology", form.FindByName<Picker>("SpecialtyPicker").Items);

            var results = Assert.IsType<FindDermResultsPage>(Search(phone, "New York", "New York", "10001"));
            Assert.Equal(new[] { "Jane Rivera, MD, FAAD", "Samuel Okafor, MD" }, results.DataModel.Select(n => n.DisplayName));
            Assert.Equal(new[] { "New York, NY", "Hoboken, NJ" }, results.DataModel.Select(n => n.DisplayLocation));
            phone.Do(() => results.Navigation.PopAsync());

            // A zip plus a specialty, with no city or state, narrows the results to one doctor.
            results = Assert.IsType<FindDermResultsPage>(Search(phone, "", null, "10001", "Pediatric Dermatology"));
            Assert.Equal(new[] { "Samuel Okafor, MD" }, results.DataModel.Select(n => n.DisplayName));
            phone.Do(() => results.Navigation.PopAsync());

            // The radius is moved off its default first, so the check below proves Clear resets
            // it.
            phone.Do(() => form.FindByName<Picker>("RadiusPicker").SelectedIndex = 0);
            phone.Press(form, "Clear");
            Assert.Equal("", form.FindByName<Entry>("EntryZipCode").Text);
            Assert.Equal("", form.FindByName<Entry>("EntryCity").Text);
            Assert.Null(form.FindByName<Picker>("SpecialtyPicker").SelectedItem);
            Assert.Equal(2, form.FindByName<Picker>("RadiusPicker").SelectedIndex);
        }

        [Fact]
        public void SearchWithNoneWithinTheRadiusSaysSo()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");

            // With no match in range the form stays on top and the plural alert is shown.
            Assert.IsType<FindDermPage>(Search(phone, "Seattle", "Washington", ""));
            Assert.Equal(new[] { "Could not find Physicians" }, phone.Alerts);
        }

        [Fact]
        public void ChoosingAResultShowsItsProfileWithEncodedDetails()
        {
            var phone = Finger.StartPhone();
            var details = OpenFirstResultNearNewYork(phone);

            var profile = Assert.IsType<DermProfile>(details.BindingContext);
            Assert.Equal("1001", profile.ProfileID);
            Assert.Equal("https://www.dermdirectory.example/images/1001.jpg", ((UriImageSource)details.FindByName<Image>("ProfileImage").Source).Uri.ToString());
            var html = ((HtmlWebViewSource)details.FindByName<WebView>("ProfileWebview").Source).Html;
            // Contact lines are joined with <br/> tags under plain HTML headings.
            Assert.Contains("<h3>Doctor Contact Information</h3><p>Midtown Skin Center<br/>350 Fifth Avenue<br/>Suite #4100<br/>New York, NY 10001<br/>US<br/><br/>(212) 555-0101", html);
            Assert.Contains("<h3>Specialties</h3><p>General Dermatology<br/>Mohs Surgery</p>", html);
            Assert.Contains("<h3>Medical School</h3><p>Columbia University</p>", html);
            // Free text from the profile is HTML-encoded, so <b> becomes &lt;b&gt; and & becomes
            // &amp;.
            Assert.Contains("Walk-ins &lt;b&gt;welcome&lt;/b&gt; &amp; same-day biopsies", html);
        }

        [Fact]
        public void UnknownProfileSaysSoAndGoesBack()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");

            // A details page for an unknown ID pops itself and shows the singular alert.
            phone.Do(() => phone.Top.Navigation.PushAsync(new FindDermDetailsPage(new FADResponseModel { ProfileID = "9999" })));

            Assert.IsType<FindDermPage>(phone.Top);
            Assert.Equal(new[] { "Could not find Physician" }, phone.Alerts);
        }

        [Fact]
        public void MapPinsTheFirstAddressAndTappingItOffersDirections()
        {
            var phone = Finger.StartPhone();
            var details = OpenFirstResultNearNewYork(phone);

            phone.Press(details, "Map");
            var map = ((StackLayout)Assert.IsType<MapPage>(phone.Top).Content).Children.OfType<Map>().Single();
            var pin = Assert.Single(map.Pins);
            Assert.Equal("Jane A. Rivera", pin.Label);
            // The pin carries the name, the position and the address lines joined by spaces; the
            // map centres on the pin with a one-mile radius.
            Assert.Equal(new Position(40.7506, -73.9972), pin.Position);
            Assert.Equal("350 Fifth Avenue Suite #4100 New York, NY 10001 US", pin.Address);
            Assert.Equal(pin.Position, map.VisibleRegion.Center);
            Assert.Equal(1.0, map.VisibleRegion.Radius.Miles);

            phone.Do(() => pin.SendClicked());
            Assert.Equal("Navigation", phone.Alerts.Last());
            // Clicking the pin shows a Navigation alert and opens a directions URI with the
            // address percent-encoded: spaces become %20, # becomes %23 and the comma %2C.
            Assert.Equal("https://www.google.com/maps/dir//350%20Fifth%20Avenue%20Suite%20%234100%20New%20York%2C%20NY%2010001%20US", Assert.Single(phone.OpenedUris).AbsoluteUri);
        }

        [Fact]
        public void WithoutInternetTheMapHasNoPinAndSearchFindsNone()
        {
            var phone = Finger.StartPhone();
            var details = OpenFirstResultNearNewYork(phone);
            // Internet is lost after the profile is shown, so only the map page's own work runs
            // offline.
            phone.LoseInternet();

            phone.Press(details, "Map");
            Assert.Empty(((StackLayout)Assert.IsType<MapPage>(phone.Top).Content).Children.OfType<Map>().Single().Pins);

            // A new phone restarts from the menu; a search without internet reports the same alert
            // as a search with no match.
            phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            phone.LoseInternet();
            Assert.IsType<FindDermPage>(Search(phone, "New York", "New York", "10001"));
            Assert.Equal(new[] { "Could not find Physicians" }, phone.Alerts);
        }

        [Fact]
        public void ButtonsPressedBeforeTheProfileArrivesDoNothing()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");

            // The push and both clicks share one phone.Do, so the clicks come before the page has
            // its profile. Neither click may open the map or store a favorite.
            phone.Do(() =>
            {
                var details = new FindDermDetailsPage(new FADResponseModel { ProfileID = "1001" });
                phone.Top.Navigation.PushAsync(details);
                var favorite = details.FindByName<Button>("FavoriteButton");
                favorite.SendClicked();
                ((Grid)favorite.Parent).Children.OfType<Button>().First(n => n.Text == "Map").SendClicked();
            });

            Assert.IsType<FindDermDetailsPage>(phone.Top);
            Assert.Null(App.StorageHelper.GetString("FavoriteDerm"));
        }

        [Fact]
        public void FavoriteOpensStraightAfterRestartUntilRemoved()
        {
            // One shared properties file lets each StartPhone below read what the previous phone
            // saved.
            var properties = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            var phone = Finger.StartPhone(propertiesFile: properties);
            var details = OpenFirstResultNearNewYork(phone);
            phone.Press(details, "Set as My Favorite");
            Assert.Equal("Remove Favorite", details.FindByName<Button>("FavoriteButton").Text);

            phone = Finger.StartPhone(propertiesFile: properties);
            // With a favorite saved, choosing Find a Dermatologist opens that doctor's details
            // directly instead of the form.
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            details = Assert.IsType<FindDermDetailsPage>(phone.Top);
            Assert.Equal("1001", ((DermProfile)details.BindingContext).ProfileID);
            phone.Press(details, "Remove Favorite");
            Assert.Equal("Set as My Favorite", details.FindByName<Button>("FavoriteButton").Text);

            phone = Finger.StartPhone(propertiesFile: properties);
            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            // After the favorite is removed, the form opens again.
            Assert.IsType<FindDermPage>(phone.Top);
        }

        [Fact]
        public void FavoriteButtonActsOnTheDoctorShown()
        {
            var phone = Finger.StartPhone();
            var details = OpenFirstResultNearNewYork(phone);
            phone.Press(details, "Set as My Favorite");
            phone.Do(() => details.Navigation.PopAsync());
            var results = (FindDermResultsPage)phone.Top;
            var list = results.FindByName<ListView>("ResultsListView");

            // The second result's details open, and setting it as favorite replaces the stored
            // one.
            phone.Do(() => list.SelectedItem = results.DataModel[1]);
            phone.Press(phone.Top, "Set as My Favorite");
            // FavoriteDerm holds the DermProfile serialized as JSON.
            Assert.Equal("1002", JsonConvert.DeserializeObject<DermProfile>(App.StorageHelper.GetString("FavoriteDerm")).ProfileID);
            phone.Do(() => phone.Top.Navigation.PopAsync());

            phone.Do(() => list.SelectedItem = results.DataModel[1]);
            // Reopening the second doctor shows Remove Favorite, so the button follows whether the
            // doctor shown is the stored favorite.
            Assert.Equal("Remove Favorite", phone.Top.FindByName<Button>("FavoriteButton").Text);
        }
    }
}

/*
 * Checks the UV Index page. A zip, saved or typed, or a device position becomes a locality, an
 * index, a category and advice. The tests also cover what the page shows when a lookup fails. Each
 * case sets storage or the position before opening the page, because the page reads them when it
 * opens.
 */
using TelleDex.Views;
using Xamarin.Forms;
using Xunit;

namespace TelleDex.Tests
{
    public class UVIndexTests
    {
        /// <summary>
        /// A label never filled returns null, which the failure tests rely on.
        /// </summary>
        static string Shown(Page page, string label)
        {
            return page.FindByName<Label>(label).Text;
        }

        [Fact]
        public void SavedZipShowsLocalityIndexCategoryAndAdviceAtEachBoundary()
        {
            var phone = Finger.StartPhone();
            // Readings sit on both sides of the category edges tested. 2 is the last Low and 6 the
            // first High, 7 and 8 straddle High and Very High, and 10 and 11 straddle Very High
            // and Extreme. Advice is matched by its opening words only, including the curly
            // apostrophe as written.
            var cases = new[]
            {
                ("98101", "Seattle", "1", "Low", "Even on low UV days"),
                ("60601", "Chicago", "2", "Low", "Even on low UV days"),
                ("10001", "New York", "5", "Moderate", "Protect your skin today"),
                ("07030", "Hoboken", "6", "High", "You can reduce your risk"),
                ("06901", "Stamford", "7", "High", "You can reduce your risk"),
                ("19103", "Philadelphia", "8", "Very High", "The sun’s rays are strong"),
                ("85004", "Phoenix", "10", "Very High", "The sun’s rays are strong"),
                ("33131", "Miami", "11", "Extreme", "Take extra precautions")
            };
            foreach (var (zip, locality, index, category, advice) in cases)
            {
                // The zip is saved before the entry is chosen because the page reads it on
                // opening; popping afterwards returns to the menu for the next case.
                phone.Do(() => App.StorageHelper.Set("ZipCode", zip));
                phone.Choose("MainMenuListView", n => n.Title == "UV Index");
                var page = phone.Top;

                Assert.Equal(locality, Shown(page, "LocationLabel"));
                Assert.Equal(index, Shown(page, "UVIndexNumberLabel"));
                Assert.Equal(category, Shown(page, "UVIndexNameLabel"));
                Assert.StartsWith(advice, Shown(page, "UVIndexInfoLabel"));
                phone.Do(() => page.Navigation.PopAsync());
            }
        }

        [Fact]
        public void DevicePositionIsGeocodedShownAndItsZipSaved()
        {
            // A fixed position, which the page geocodes to a locality while saving the matching
            // zip.
            var phone = Finger.StartPhone(position: "40.74,-74.03");
            phone.Choose("MainMenuListView", n => n.Title == "UV Index");

            Assert.Equal("Hoboken", Shown(phone.Top, "LocationLabel"));
            Assert.Equal("High", Shown(phone.Top, "UVIndexNameLabel"));
            Assert.Equal("07030", App.StorageHelper.GetString("ZipCode"));
            Assert.True(phone.Top.FindByName<Button>("ChangeLocationButton").IsVisible);
        }

        [Fact]
        public void WithoutPositionTheZipEntryIsOfferedAndOnlyAValidZipIsLookedUp()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "UV Index");
            var page = phone.Top;
            var changeLocation = page.FindByName<Button>("ChangeLocationButton");
            var zipEntry = page.FindByName<Entry>("EntryZipCode");
            Assert.False(changeLocation.IsVisible);

            // A four-digit zip is rejected: nothing is looked up or saved.
            phone.Do(() => zipEntry.Text = "9810");
            phone.Do(() => page.FindByName<Button>("ButtonZipCodeEntered").SendClicked());
            Assert.Null(Shown(page, "LocationLabel"));
            Assert.Null(App.StorageHelper.GetString("ZipCode"));

            phone.Do(() => zipEntry.Text = "98101");
            phone.Do(() => page.FindByName<Button>("ButtonZipCodeEntered").SendClicked());
            Assert.Equal("Seattle", Shown(page, "LocationLabel"));
            Assert.Equal("Low", Shown(page, "UVIndexNameLabel"));
            Assert.Equal("98101", App.StorageHelper.GetString("ZipCode"));
            // A valid zip is saved, the entry is emptied and Change Location appears; clicking it
            // hides the button again.
            Assert.Equal("", zipEntry.Text);
            Assert.True(changeLocation.IsVisible);

            phone.Do(() => changeLocation.SendClicked());
            Assert.False(changeLocation.IsVisible);

            // A device without a fix answers no position at all.
            phone = Finger.StartPhone(position: "none");
            phone.Choose("MainMenuListView", n => n.Title == "UV Index");
            Assert.False(phone.Top.FindByName<Button>("ChangeLocationButton").IsVisible);
        }

        [Fact]
        public void FailedLookupsLeaveTheIndexEmpty()
        {
            // The UV service has no reading for Anchorage today.
            var phone = Finger.StartPhone();
            // The locality resolves but there is no UV reading, so only the index stays empty.
            phone.Do(() => App.StorageHelper.Set("ZipCode", "99501"));
            phone.Choose("MainMenuListView", n => n.Title == "UV Index");
            Assert.Equal("Anchorage", Shown(phone.Top, "LocationLabel"));
            Assert.Null(Shown(phone.Top, "UVIndexNumberLabel"));
            phone.Do(() => phone.Top.Navigation.PopAsync());

            phone.Do(() => App.StorageHelper.Set("ZipCode", "98101"));
            // Losing internet after saving the zip leaves both locality and index empty.
            phone.LoseInternet();
            phone.Choose("MainMenuListView", n => n.Title == "UV Index");
            Assert.Null(Shown(phone.Top, "LocationLabel"));
            Assert.Null(Shown(phone.Top, "UVIndexNumberLabel"));
        }
    }
}

/*
 * Drives the main menu through the Finger helpers. It checks that the menu has three entries and
 * that each one opens its page. It checks that with no network at start an alert appears and UV
 * Index stays closed. It also checks how back, home and the header behave. Each test starts a new
 * phone and reads the outcome from phone.Top and phone.Alerts after each action.
 */
using System.Linq;
using TelleDex.Views;
using Xamarin.Forms;
using Xunit;

namespace TelleDex.Tests
{
    public class AppTests
    {
        [Fact]
        public void MenuShowsItsEntriesAndOpensEachPage()
        {
            var phone = Finger.StartPhone();
            // The menu's items are MainMenuItem objects; Title is what Choose matches on, and the
            // test requires IconName and Description to be non-empty for every entry.
            var items = phone.Top.FindByName<ListView>("MainMenuListView").ItemsSource.Cast<MainMenuItem>().ToList();

            Assert.IsType<MenuPage>(phone.Top);
            Assert.Equal(new[] { "Dermatology A to Z", "Find a Dermatologist", "UV Index" }, items.Select(n => n.Title));
            Assert.All(items, n => Assert.False(string.IsNullOrEmpty(n.IconName) || string.IsNullOrEmpty(n.Description)));
            foreach (var (title, page) in new[] { ("Dermatology A to Z", typeof(TelleDexPage)), ("Find a Dermatologist", typeof(FindDermPage)), ("UV Index", typeof(UVIndexPage)) })
            {
                phone.Choose("MainMenuListView", n => n.Title == title);
                Assert.IsType(page, phone.Top);
                // Popping back to the menu before the next pick keeps the next Choose looking up
                // MainMenuListView on the menu page.
                phone.Do(() => phone.Top.Navigation.PopAsync());
            }
            Assert.Empty(phone.Alerts);
        }

        [Fact]
        public void WithoutNetworkTheMenuWarnsAndKeepsUvIndexClosed()
        {
            var phone = Finger.StartPhone(airplaneMode: true);
            Assert.Equal(new[] { "No Network Connection" }, phone.Alerts);

            phone.Choose("MainMenuListView", n => n.Title == "UV Index");

            Assert.IsType<MenuPage>(phone.Top);
            // Two alerts are expected: one raised at start and a second when UV Index is chosen,
            // while the menu stays on top.
            Assert.Equal(2, phone.Alerts.Count(n => n == "No Network Connection"));
        }

        [Fact]
        public void BackPopsOnePageHomeReturnsToTheMenuAndTheHeaderIsUpperCase()
        {
            var phone = Finger.StartPhone();
            // The footer's home layout is hidden on the menu itself and shown on pages pushed over
            // it.
            Assert.False(phone.Top.FindByName<FooterView>("Footer").HomeLayout.IsVisible);

            phone.Choose("MainMenuListView", n => n.Title == "Find a Dermatologist");
            var heading = phone.Top.FindByName<HeaderView>("Header").FindByName<Label>("HeadingLabel");
            Assert.Equal("FIND A DERMATOLOGIST", heading.Text);
            Assert.True(phone.Top.FindByName<FooterView>("Footer").HomeLayout.IsVisible);
            phone.Tap(phone.Top.FindByName<Image>("ImgBack"));
            Assert.IsType<MenuPage>(phone.Top);

            phone.Choose("MainMenuListView", n => n.Title == "Dermatology A to Z");
            phone.Choose("MainMenuList", n => n.Title == "Health and Beauty");
            phone.Tap(phone.Top.FindByName<Image>("ImgBack"));
            // Back pops one page only, so the stack is the menu plus the category page.
            Assert.Equal(2, phone.Top.Navigation.NavigationStack.Count);

            phone.Choose("MainMenuList", n => n.Title == "Health and Beauty");
            phone.Tap(phone.Top.FindByName<FooterView>("Footer").FindByName<Image>("HomeButton"));
            Assert.IsType<MenuPage>(phone.Top);
        }
    }
}

/*
 * Walks the Dermatology A to Z screens. Categories open feed lists, and a feed item opens either
 * an article in WebviewPage or a nested TelleDexPage list. Offline and failed fetches are covered
 * too. Titles reads the feed pages' list, which is named MainMenuList rather than the menu's
 * MainMenuListView.
 */
using System.Linq;
using TelleDex.Views;
using Xamarin.Forms;
using Xunit;

namespace TelleDex.Tests
{
    public class DermatologyAtoZTests
    {
        static string[] Titles(Page page)
        {
            // A page without a MainMenuList makes this throw, so it is used only on feed pages.
            return page.FindByName<ListView>("MainMenuList").ItemsSource.Cast<MainMenuItem>().Select(n => n.Title).ToArray();
        }

        [Fact]
        public void CategoriesOpenFeedsWhoseItemsOpenPagesOrSubFeeds()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Dermatology A to Z");
            Assert.Equal(new[] { "Diseases and Treatment", "Health and Beauty", "For Kids", "About Dermatology" }, Titles(phone.Top));

            phone.Choose("MainMenuList", n => n.Title == "Health and Beauty");
            Assert.Equal(new[] { "General Skin Care", "Hair Care", "Nail Care", "Every Stage of Life" }, Titles(phone.Top));
            phone.Do(() => phone.Top.Navigation.PopAsync());

            phone.Choose("MainMenuList", n => n.Title == "Diseases and Treatment");
            Assert.Equal(new[] { "Acne", "Eczema", "Skin conditions in children" }, Titles(phone.Top));

            phone.Choose("MainMenuList", n => n.Title == "Acne");
            // An item with a page link opens WebviewPage, whose web view source carries that link.
            var article = Assert.IsType<WebviewPage>(phone.Top);
            Assert.Equal("https://www.skin-feeds.example/diseases/acne.html", ((UrlWebViewSource)article.FindByName<WebView>("RssItemWebView").Source).Url);
            phone.Do(() => phone.Top.Navigation.PopAsync());

            phone.Choose("MainMenuList", n => n.Title == "Skin conditions in children");
            // An item that is itself a feed opens another TelleDexPage instead of a web view.
            Assert.IsType<TelleDexPage>(phone.Top);
            Assert.Equal(new[] { "Sunburn", "Warts", "Hair and nails for kids" }, Titles(phone.Top));
        }

        [Fact]
        public void OfflineFeedWarnsAndGoesBack()
        {
            var phone = Finger.StartPhone(airplaneMode: true);
            phone.Choose("MainMenuListView", n => n.Title == "Dermatology A to Z");
            var categories = phone.Top;

            phone.Choose("MainMenuList", n => n.Title == "About Dermatology");

            // Assert.Same proves no page was pushed; the two alerts are the one at start and one
            // on opening the feed.
            Assert.Same(categories, phone.Top);
            Assert.Equal(2, phone.Alerts.Count(n => n == "No Network Connection"));
        }

        [Fact]
        public void FeedThatCannotBeFetchedLeavesAnEmptyList()
        {
            var phone = Finger.StartPhone();
            phone.Choose("MainMenuListView", n => n.Title == "Dermatology A to Z");
            // Internet is lost only after start, and the test expects the feed page to open with
            // an empty list rather than staying put.
            phone.LoseInternet();

            phone.Choose("MainMenuList", n => n.Title == "About Dermatology");

            Assert.Empty(Titles(phone.Top));
        }
    }
}

/*
 * Shows one level of a menu tree and opens a new copy of itself for each deeper level. With no
 * parent node it lists four fixed top-level entries. With a parent it picks a fixed submenu by the
 * parent's title, or, for any other title, downloads the parent's Destination as an RSS feed and
 * lists the feed's items. Selecting an entry opens another menu page when the destination is empty
 * or an .xml path, and a web view page otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

using TelleDex.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelleDexPage : ContentPage
    {
        #region Fields & Properties

        /// <summary>
        /// Created in SharedConstructor and bound to MainMenuList, so entries added later,
        /// including those added after the feed download finishes, show up without rebinding.
        /// </summary>
        public ObservableCollection<MainMenuItem> MenuItems { get; set; }
        public MainMenuItem ParentNode { get; set; }

        #endregion


        #region Constructors

        public TelleDexPage()
        {
            InitializeComponent();
            SharedConstructor();
        }

        public TelleDexPage(MainMenuItem node)
        {
            InitializeComponent();

            // Must be set before SharedConstructor runs, because CreateMenu reads it to decide
            // which level to build.
            ParentNode = node;

            SharedConstructor();
        }

        #endregion


        #region Private Area

        private void SharedConstructor()
        {
            MenuItems = new ObservableCollection<MainMenuItem>();

            NavigationPage.SetHasNavigationBar(this, false);

            MainMenuList.ItemsSource = MenuItems;

            Header.HeadingLabelText = "Dermatology A to Z";

            ImgBack.BindingContext = new BackButtonViewModel(this, ImgBack);
            
            // Runs last because it fills MenuItems and attaches the selection handler, which both
            // need the list binding made above.
            CreateMenu();
        }

        private void CreateMenu()
        {
            if (null == ParentNode)
            {
                MenuItems.Add(CreateItem("Diseases and Treatment", "https://www.skin-feeds.example/rssfeeds/dermatology-a-to-z.xml", true));
                MenuItems.Add(CreateItem("Health and Beauty", string.Empty, false));
                MenuItems.Add(CreateItem("For Kids", string.Empty, false));
                MenuItems.Add(CreateItem("About Dermatology", "https://www.skin-feeds.example/RssFeeds/About-Dermatology.xml", true));
            }
            else
            {
                var title = ParentNode.Title;

                // Titles are compared case-insensitively, so a parent titled "health and beauty"
                // still gets this submenu; a title matching none of these three falls through to
                // the RSS branch.
                if (title.Equals("Health and Beauty", StringComparison.OrdinalIgnoreCase))
                {
                    MenuItems.Add(CreateItem("General Skin Care", "https://www.skin-feeds.example/rssfeeds/health-and-beauty-general-skin-care.xml", true));
                    MenuItems.Add(CreateItem("Hair Care", "https://www.skin-feeds.example/rssfeeds/health-and-beauty-hair-care.xml", true));
                    MenuItems.Add(CreateItem("Nail Care", "https://www.skin-feeds.example/rssfeeds/health-and-beauty-nail-care.xml", true));
                    MenuItems.Add(CreateItem("Every Stage of Life", string.Empty, false));
                }
                else if (title.Equals("For Kids", StringComparison.OrdinalIgnoreCase))
                {
                    MenuItems.Add(CreateItem("Skin", "https://www.skin-feeds.example/rssfeeds/kids-skin.xml", true));
                    MenuItems.Add(CreateItem("Hair", "https://www.skin-feeds.example/rssfeeds/kids-hair.xml", true));
                    MenuItems.Add(CreateItem("Nails", "https://www.skin-feeds.example/rssfeeds/kids-nails.xml", true));
                }
                else if (title.Equals("Every Stage of Life", StringComparison.OrdinalIgnoreCase))
                {
                    MenuItems.Add(CreateItem("Children", "https://www.skin-feeds.example/rssfeeds/health-and-beauty-children.xml", true));
                    MenuItems.Add(CreateItem("Adult Skin", "https://www.skin-feeds.example/rssfeeds/health-and-beauty-adult-skin.xml", true));
                }
                else
                {
                    // Reached by feed-backed entries such as "Diseases and Treatment". The call is
                    // not awaited, so this method returns before the feed's items are added.
                    CreateMenuFromRssFeed(ParentNode.Destination);
                }
            }

            MainMenuList.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem further down raises ItemSelected again with a null item;
                // this return ignores that second event.
                if (null == e.SelectedItem) return;

                var menuItem = e.SelectedItem as MainMenuItem;
                ContentPage page = null;

                // For a destination ending in "kids-skin.xml", GetExtension gives ".xml", so a new
                // menu page loads that feed. An empty destination also opens a menu page, which
                // then picks a fixed submenu by title. Any other link opens in WebviewPage.
                if (string.IsNullOrEmpty(menuItem.Destination) || Path.GetExtension(menuItem.Destination).Contains("xml"))
                {
                    page = new TelleDexPage(menuItem);
                }
                else
                {
                    page = new WebviewPage(menuItem.Destination);
                }

                ((ListView)sender).SelectedItem = null;

                // The selection was cleared before navigating, so the same row can be tapped again
                // after returning from the pushed page.
                if (null != page)
                {
                    await Navigation.PushAsync(page);
                }
            };
        }

        private async void CreateMenuFromRssFeed(string rssFeedUrl)
        {
            // Without a connection the user is alerted and this page removes itself, returning to
            // the previous menu.
            if (!App.ConnectionHelper.IsConnected)
            {
                await DisplayAlert("No Network Connection", "Some features of Derm A to Z require an active network connection. Please check your connection and try again.", "Okay");

                await Navigation.PopAsync();

                return;
            }
            
            using (var client = new HttpClient())
            {
                XDocument doc;
                try
                {
                    var xml = await client.GetStringAsync(rssFeedUrl);

                    doc = XDocument.Parse(xml);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is System.Xml.XmlException)
                {
                    return;
                }

                // Each RSS item becomes one entry, using the text of its first title and first
                // link elements.
                foreach (XElement node in doc.Descendants("item"))
                {
                    MenuItems.Add(new MainMenuItem
                    {
                        Title = node.Descendants("title").FirstOrDefault().Value,
                        Destination = node.Descendants("link").FirstOrDefault().Value,
                        IconName = "forward_icon",
                        isNode = true
                    });
                }
            }
        }

        private MainMenuItem CreateItem(string title, string dest, bool node)
        {
            return new MainMenuItem
            {
                Title = title,
                Description = string.Empty,
                IconName = "forward_icon.png",
                Destination = dest,
                isNode = node
            };
        }

        #endregion
    }
}

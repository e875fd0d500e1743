/*
 * Shows the main menu from MainMenuListDataSource and, on selection, maps the item's title to a
 * page and pushes it. It hides its navigation bar and the footer's home layout, and warns when
 * offline at construction and before opening the UV index page.
 */
namespace TelleDex.Views
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        private bool newPagePushed;
        private List<MainMenuItem> items;

        public MenuPage()
        {
            this.InitializeComponent();
            this.Footer.HomeLayout.IsVisible = false;

            // The list is kept in a field and bound as the list view's item source.
            this.items = MainMenuListDataSource.GetMenuItems();
            this.MainMenuListView.ItemsSource = this.items;

            NavigationPage.SetHasNavigationBar(this, false);
            this.MainMenuListView.ItemSelected += MainMenuListView_ItemSelected;

            if (!App.ConnectionHelper.IsConnected)
            {
                DisplayAlert(
                    "No Network Connection",
                    "Some features of Derm A to Z require an active network connection. Please check your connection and try again.",
                    "Okay");
            }
        }

        private async void MainMenuListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with a null item, and this check
            // ignores that call.
            if (e.SelectedItem == null)
            {
                return;
            }

            ContentPage pageToPush = null;

            // Items are matched on their Title text, so a title matching no case pushes nothing.
            switch (((MainMenuItem)e.SelectedItem).Title)
            {
                case "Dermatology A to Z":
                    pageToPush = new TelleDexPage();
                    break;
                case "Find a Dermatologist":
                    pageToPush = new FindDermPage();
                    break;
                case "UV Index":
                    // When offline, the UV index page is not opened, and the selection is cleared
                    // so the item can be tapped again.
                    if (!App.ConnectionHelper.IsConnected)
                    {
                        await DisplayAlert(
                            "No Network Connection",
                            "Some features of Derm A to Z require an active network connection. Please check your connection and try again.",
                            "Okay");
                        MainMenuListView.SelectedItem = null;
                        return;
                    }

                    pageToPush = new UVIndexPage();
                    break;
            }

            // Clearing the selection lets the same item fire ItemSelected again on a later tap.
            MainMenuListView.SelectedItem = null;

            if (pageToPush != null)
            {
                await this.Navigation.PushAsync(pageToPush);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}

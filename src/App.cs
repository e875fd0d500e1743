/*
 * Starts the app on the menu page inside a navigation stack, and shares one storage helper and one
 * connection helper across all pages.
 */
using TelleDex.Helpers;
using TelleDex.Views;
using Xamarin.Forms;

namespace TelleDex
{
    public class App : Application
    {
        public static StorageHelper StorageHelper { get; } = new StorageHelper();
        public static ConnectionHelper ConnectionHelper { get; } = new ConnectionHelper();

        public App()
        {
            MainPage = new NavigationPage(new MenuPage());
        }
    }
}

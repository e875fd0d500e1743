/*
 * Turns any view into a home button: a tap recognizer bound to TapCommand pops the given
 * navigation stack back to its root page.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelleDex.ViewModels
{
    public class HomeButtonViewModel : INotifyPropertyChanged
    {
        readonly ICommand tapCommand;

        INavigation page;

        public HomeButtonViewModel(INavigation page, View homeButton)
        {
            var tappedRecognizer = new TapGestureRecognizer();
            // The binding is by path, so the command runs only when the button's inherited binding
            // context is this view model.
            tappedRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
            homeButton.GestureRecognizers.Add(tappedRecognizer);
            this.page = page;

            tapCommand = new Command(OnTapped);
        }

        public ICommand TapCommand { get { return tapCommand; } }

        void OnTapped(object s)
        {
            page.PopToRootAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

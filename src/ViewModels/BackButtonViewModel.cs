/*
 * Turns any view into a back button by attaching a tap recognizer whose bound command pops the
 * given page off its navigation stack.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelleDex.ViewModels
{
    public class BackButtonViewModel : INotifyPropertyChanged
    {
        readonly ICommand tapCommand;

        ContentPage page;

        public BackButtonViewModel(ContentPage page, View backButton)
        {
            var tappedRecognizer = new TapGestureRecognizer();
            // The path resolves against the recognizer's binding context, which it inherits from
            // the button, so taps reach OnTapped only when that context is this object.
            tappedRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
            backButton.GestureRecognizers.Add(tappedRecognizer);
            this.page = page;

            tapCommand = new Command(OnTapped);
        }

        public ICommand TapCommand { get { return tapCommand; } }

        void OnTapped(object s) => page.Navigation.PopAsync();

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

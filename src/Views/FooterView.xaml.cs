/*
 * Footer control that exposes its home layout and binds its home button to a view model built from
 * this view's navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelleDex.ViewModels;

namespace TelleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FooterView : ContentView

	{

        public StackLayout HomeLayout { get; set; }

        public FooterView()
		{
			// Runs first so the XAML-named elements read below exist.
			InitializeComponent ();
            HomeLayout = HomeButtonLayout;
            HomeButton.BindingContext = new HomeButtonViewModel(Navigation, HomeButton);
        }

	}
}

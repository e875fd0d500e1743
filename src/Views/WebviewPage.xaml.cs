/*
 * Shows a web page in a compiled-XAML page with the navigation bar hidden, a fixed heading and a
 * back button bound to its own view model.
 */
using TelleDex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelleDex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebviewPage : ContentPage
	{
        public string DestinationUrl { get; set; }
		public WebviewPage()
		{
            InitializeComponent();
            // Runs after InitializeComponent because it uses Header and ImgBack, which exist only
            // once the XAML has loaded.
            SharedConstructor();
		}
        public WebviewPage(string dest)
        {
            InitializeComponent();
            SharedConstructor();
            DestinationUrl = dest;
            // The string converts implicitly to a URL web view source; the parameterless
            // constructor sets no source.
            RssItemWebView.Source = dest;
        }

        void SharedConstructor()
        {
            Header.HeadingLabelText = "Dermatology A to Z";

            NavigationPage.SetHasNavigationBar(this, false);
            ImgBack.BindingContext = new BackButtonViewModel(this, ImgBack);
        }
	}
}

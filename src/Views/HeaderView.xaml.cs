/*
 * Custom header control. Assigning HeadingLabelText shows an upper-cased copy on the label, while
 * the getter returns the text as stored, or an empty string when none is set.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : ContentView
    {

        string _headingLabelText;
        public string HeadingLabelText
        {
            get => _headingLabelText ?? "";
            set
            {
                if (_headingLabelText == value)
                    return;

                _headingLabelText = value;
                // Only the label is upper-cased, so "Find a Doctor" reads back unchanged from the
                // property.
                HeadingLabel.Text = _headingLabelText.ToUpper();
            }
        }

        public HeaderView()
        {
            InitializeComponent();
        }

    }
}

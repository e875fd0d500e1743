using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace TelleDex.Models
{
    /// <summary>
    /// Follows the text of its entry: valid while it is a 5-digit US zip code.
    /// </summary>
    public class ZipCodeValidatorBehavior : Behavior<Entry>
    {
        public bool IsValid { get; private set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = Regex.IsMatch(e.NewTextValue ?? "", @"^\d{5}$");
        }
    }
}

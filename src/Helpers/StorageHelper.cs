using Xamarin.Forms;

namespace TelleDex.Helpers
{
    /// <summary>
    /// Keeps string values in Application.Properties, which the platform saves between launches.
    /// </summary>
    public class StorageHelper
    {
        /// <summary>
        /// Returns null for a key that was never set.
        /// </summary>
        public string GetString(string key)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value as string : null;
        }

        public void Set(string key, string value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }
    }
}

/*
 * Runs the dermatologist search screen: the constructor fills the radius, state and specialty
 * pickers from embedded JSON resources, and on first appearance a saved favorite profile, if any,
 * opens its details page directly. A search click turns the form fields into a request model, and
 * GetFadResults posts it, filters the returned list by the chosen radius and opens a results page
 * or shows a not-found alert. The clear handler puts the form back to the constructor's defaults.
 */
using TelleDex.Models;
using TelleDex.ViewModels;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindDermPage : ContentPage
    {
        #region Fields
        /// <summary>
        /// Set after the first OnAppearing, so the saved favorite is opened only once; without it,
        /// coming back from the details page would push that page again.
        /// </summary>
        private bool checkedFavorite;
        private string FindDermApiUrl = "https://www.dermsearch.example/api/v2/findaderm/search";
        private Assembly assembly = typeof(FindDermPage).GetTypeInfo().Assembly;
        #endregion

        #region Constructor
        public FindDermPage()
        {
            InitializeComponent();

            Header.HeadingLabelText = "Find a Dermatologist";

            NavigationPage.SetHasNavigationBar(this, false);

            // The radius picker needs at least three entries, because index 2 is the default; its
            // strings are parsed later by stripping " miles", so each must read like "25 miles".
            string[] searchRadiuses = JsonConvert.DeserializeObject<string[]>(ReadJsonStringFromFile("EVNEBEXSearchRadiuses"));
            RadiusPicker.ItemsSource = searchRadiuses;
            RadiusPicker.SelectedIndex = 2;

            var evnebexStates = JsonConvert.DeserializeObject<EVNEBEXState[]>(ReadJsonStringFromFile("EVNEBEXStates"));
            // The picker shows only the full_state names, and that same text goes into the search
            // location string.
            var stateNames = evnebexStates.Select(n => n.full_state).ToList();
            StatePicker.ItemsSource = stateNames;

            string[] specialtyNames = JsonConvert.DeserializeObject<string[]>(ReadJsonStringFromFile("EVNEBEXSpecialties"));
            SpecialtyPicker.ItemsSource = specialtyNames;

            ImgBack.BindingContext = new BackButtonViewModel(this, ImgBack);
        }
        #endregion

        #region Event Handlers
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!checkedFavorite)
            {
                CheckFavorite();
                checkedFavorite = true;
            }
        }

        /// <summary>
        /// A stored value that is not valid JSON is ignored and the search form stays visible; a
        /// value that deserializes to null has the same result.
        /// </summary>
        private async void CheckFavorite()
        {
            if (App.StorageHelper.GetString("FavoriteDerm") != null)
            {
                try
                {
                    var favoriteItem = JsonConvert.DeserializeObject<DermProfile>(App.StorageHelper.GetString("FavoriteDerm"));
                    if (favoriteItem != null)
                    {
                        await Navigation.PushAsync(new FindDermDetailsPage(favoriteItem));
                        return;
                    }
                }
                catch(JsonException)
                {
                }
            }

        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns the string version of the passed in JSON file contained in the Resources folder.
        /// </summary>
        /// <param name="filename">Name of the file to read.</param>
        /// <returns>String version of the file content.</returns>
        private string ReadJsonStringFromFile(string filename)
        {
            // Resources are looked up by namespace-qualified name, so a file named "X" must be
            // embedded as TelleDex.Resources.X.json; a missing resource gives a null stream, which
            // makes the StreamReader constructor throw.
            var resourcePath = "TelleDex.Resources." + filename + ".json";

            var stream = assembly.GetManifestResourceStream(resourcePath);
            string text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return text;
        }
        #endregion

        #region Button Handlers
        void SearchButtonClicked(object sender, System.EventArgs args)
        {
            // City "Austin", state "Texas" and zip "78701" build "Austin, Texas 78701"; a city
            // alone leaves a trailing ", ".
            string locationString = string.Empty;
            FADRequestModel locationModel = new FADRequestModel() { Location = string.Empty, Longitude = 0.0f, Latitude = 0.0f, Specialties = new string[]{ } };

            // City
            if (EntryCity.Text != null && EntryCity.Text.Length > 0)
            {
                locationString += EntryCity.Text + ", ";
            }

            // State
            if (StatePicker.SelectedItem != null)
            {
                locationString += StatePicker.SelectedItem.ToString() + " ";
            }

            // Zip Code
            if (EntryZipCode.Text != null && EntryZipCode.Text.Length > 0)
            {
                locationString += EntryZipCode.Text;
            }
            
            // Set the location to the built string or '0' to indicate not using location
            if (locationString.Length > 0)
            {
                locationModel.Location = locationString;
            }
            else
            {
                locationModel.Location = "0";
            }

            // Speciality
            if (SpecialtyPicker.SelectedItem != null)
            {
                // The request carries the picker position as text, not the specialty name, so the
                // third specialty is sent as "2" and the resource file order must match what the
                // service expects.
                locationModel.Specialties = new string[] { SpecialtyPicker.SelectedIndex.ToString() };
            }

            GetFadResults(locationModel);
        }

        private async void GetFadResults(FADRequestModel locationModel)
        {
            // When offline, the alert is followed by popping this page off the navigation stack.
            if (!App.ConnectionHelper.IsConnected)
            {
                await DisplayAlert("No Network Connection", "Some features of Derm A to Z require an active network connection. Please check your connection and try again.", "Okay");
                await Navigation.PopAsync();
                return;
            }

            // start a progress bar
            IProgressDialog dialog = UserDialogs.Instance.Loading("Please Wait...", null, null, true);

            List<FADResponseModel> responseList = null;
            // use an httpclient to get the data from the api
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri("https://www.dermsearch.example");
                var content = new StringContent(JsonConvert.SerializeObject(locationModel), Encoding.UTF8, "application/json");
                try
                {
                    var result = await client.PostAsync("/api/v2/findaderm/search", content);
                    var json = await result.Content.ReadAsStringAsync();
                    // The radius is not part of the request; "25 miles" becomes 25.0 and only
                    // results with Distance of 25 or less are kept.
                    var radius = Convert.ToDouble(RadiusPicker.SelectedItem.ToString().Replace(" miles", ""));
                    // A failed request or unparsable response leaves responseList null, which
                    // falls through to the not-found alert after the dialog is hidden.
                    responseList = JsonConvert.DeserializeObject<List<FADResponseModel>>(json).Where(n => n.Distance <= radius).ToList();
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is JsonException)
                {
                }
            }

            // end the progress bar
            dialog.Hide();

            // display the results
            if (responseList != null && responseList.Count > 0)
            {
                var resultsPage = new FindDermResultsPage();
                // The results page is given its items before it is pushed, so its list is filled
                // when it first appears.
                resultsPage.SetItems(responseList);
                await Navigation.PushAsync(resultsPage);
            }
            else
            {
                await DisplayAlert("Could not find Physicians", "Please expand your search and try again.", "Okay");
            }
        }

        void ClearButtonClicked(object sender, System.EventArgs args)
        {
            EntryDoctorName.Text = string.Empty;
            EntryZipCode.Text = string.Empty;
            EntryCity.Text = string.Empty;
            StatePicker.SelectedItem = null;
            // Index 2 matches the constructor's default radius, so clearing puts the form back to
            // its initial state.
            RadiusPicker.SelectedIndex = 2;
            SpecialtyPicker.SelectedItem = null;
        }
        #endregion
    }
}

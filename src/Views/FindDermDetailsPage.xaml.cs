/*
 * Shows a dermatologist's profile as generated HTML in a web view and lets the user map the office
 * or store the profile as the single favorite. A page built from a search result fetches the full
 * profile over HTTP by its ID. A page built from an already loaded profile binds to it directly.
 * Both paths end in LoadProfileInformation, which turns each non-empty field into an HTML-encoded
 * cell. The fetched or supplied profile is kept in responseModel, and the map and favorite buttons
 * do nothing while it is null.
 */
using TelleDex.Helpers;
using TelleDex.Models;
using TelleDex.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelleDex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindDermDetailsPage : ContentPage
    {
        /// <summary>
        /// Search result whose ProfileID selects the profile to fetch; only set by the
        /// search-result constructor.
        /// </summary>
        FADResponseModel DataModel;
        /// <summary>
        /// Full profile shared by the display, map and favorite handlers.
        /// </summary>
        DermProfile responseModel;

        public FindDermDetailsPage()
        {
            InitializeComponent();
            SharedConstructor();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named controls exist before
        /// the fetch touches them.
        /// </summary>
        public FindDermDetailsPage(FADResponseModel model) : this()
        {
            DataModel = model;
            RetrieveProfileInformation();
        }

        /// <summary>
        /// The button is labelled "Remove Favorite" without checking storage, so this path treats
        /// the given profile as the stored favorite.
        /// </summary>
        public FindDermDetailsPage(DermProfile derm) : this()
        {
            responseModel = derm;
            BindingContext = responseModel;
            LoadProfileInformation(responseModel);
            FavoriteButton.Text = "Remove Favorite";
        }

        void SharedConstructor()
        {
            ImgBack.BindingContext = new BackButtonViewModel(this, ImgBack);
            NavigationPage.SetHasNavigationBar(this, false);
            Header.HeadingLabelText = "Find a Dermatologist";
        }

        async void RetrieveProfileInformation()
        {
            if (!App.ConnectionHelper.IsConnected)
            {
                await this.DisplayAlert("No Network Connection", "Some features of Derm A to Z require an active network connection. Please check your connection and try again.", "Okay");
                await Navigation.PopAsync();
                return;
            }

            // With no search result there is no ID to request, so the page keeps its header and
            // back button but loads no profile.
            if (DataModel == null)
            {
                return;
            }

            using (var client = new HttpClient())
            {
                var url = $"https://www.dermdirectory.example/api/v2/findaderm/profile/{DataModel.ProfileID}";
                var content = await client.TryGetStringAsync(url);
                // A null response leaves responseModel null, which LoadProfileInformation reports
                // with an alert before leaving the page.
                if (content != null)
                {
                    responseModel = JsonConvert.DeserializeObject<DermProfile>(content);
                }

                BindingContext = responseModel;
                LoadProfileInformation(responseModel);
                // The null check must come first because IsFavorite reads responseModel.ProfileID.
                if (responseModel != null && IsFavorite())
                {
                    FavoriteButton.Text = "Remove Favorite";
                }
            }
        }

        async void LoadProfileInformation(DermProfile model)
        {
            if (model == null)
            {
                await this.DisplayAlert("Could not find Physician", "Something went wrong when trying to find the profile for this Physician. Please try again.", "Okay");
                await Navigation.PopAsync();
                return;
            }

            var html = "";

            // Uses the member type as the heading and fixed text as the body, so this cell only
            // appears when MemberType has text.
            html += GetHtmlString(model.MemberType, "Certified by the American Board of Dermatology");
            html += GetHtmlString("Specialties", model.Specialties);
            var contact = GetContactString(model);
            // The contact text is split on its own line breaks so each piece is encoded separately
            // and the breaks are restored as markup. The double break before a phone number yields
            // an empty piece, which becomes a blank line.
            html += GetHtmlString("Doctor Contact Information", contact.Length > 0 ? new List<string>(contact.Split(new[] { "<br/>" }, StringSplitOptions.None)) : null);
            html += GetHtmlString("Hospital Affiliations", model.Group);
            html += GetHtmlString("Office Hours", model.OfficeHours);
            html += GetHtmlString("Website", model.Website);
            html += GetHtmlString("Medical School", model.MedicalSchool);
            html += GetHtmlString("Residency", model.Residency);
            html += GetHtmlString("Fellowship", model.Fellowship);
            html += GetHtmlString("Insurance Info", model.InsuranceInfo);
            html += GetHtmlString("Gender", model.Gender);
            html += GetHtmlString("Languages", model.Languages);
            html += GetHtmlString("Additional Practice Info", model.PracticeInfo);
            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html = "<html><head><style>\r\n            h3 {\r\n                color: #0C88CD;\r\n                margin-bottom: -15px;\r\n            }\r\n\r\n            .cell {\r\n                margin:10px;\r\n            }\r\n\r\n            .divider {\r\n                width: 100%;\r\n                height: 1px;\r\n                background-color: #B8B8B8;\r\n            }\r\n\r\n            </style>\r\n            </head><body>" + html + "</body></html>";
            ProfileWebview.Source = htmlSource;
        }

        string GetHtmlString(string title, List<string> content)
        {
            // A null or empty list returns an empty string, so that section is left out of the
            // page.
            if (content == null || content.Count <= 0)
            {
                return "";
            }

            return BuildCell(HtmlEncode(title), string.Join("<br/>", content.Select(HtmlEncode)));
        }

        string GetHtmlString(string title, string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return "";
            }

            return BuildCell(HtmlEncode(title), HtmlEncode(content));
        }

        string BuildCell(string titleHtml, string contentHtml)
        {
            return $"<div class=\"cell\"><h3>{titleHtml}</h3><p>{contentHtml}</p><div class=\"divider\"></div></div>";
        }

        static string HtmlEncode(string value)
        {
            if (value == null)
            {
                return "";
            }

            // The ampersand is replaced first so the entities added by later replacements are not
            // escaped again; for example "<b>" becomes "&lt;b&gt;".
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>
        /// Builds raw text with "&lt;br/&gt;" separators, which the display splits into lines and
        /// the map search turns into spaces. With allAddresses false the company name is skipped
        /// and only the first address is used.
        /// </summary>
        string GetContactString(DermProfile model, bool includePhone = true, bool allAddresses = true)
        {
            string content = "";

            if (model.Addresses != null && model.Addresses.Count > 0)
            {
                foreach (Address a in model.Addresses)
                {
                    if (allAddresses && a.Company != null && a.Company.Length > 0)
                    {
                        content += a.Company + "<br/>";
                    }
                    if (a.Address1 != null && a.Address1.Length > 0)
                    {
                        content += a.Address1 + "<br/>";
                    }
                    if (a.Address2 != null && a.Address2.Length > 0)
                    {
                        content += a.Address2 + "<br/>";
                    }
                    if (a.Address3 != null && a.Address3.Length > 0)
                    {
                        content += a.Address3 + "<br/>";
                    }
                    // City, state, postal code and country are appended even when empty, so every
                    // address adds at least ", " and a break.
                    content += $"{a.City}, {a.State} {a.PostalCode}<br/>{a.Country}";
                    if (includePhone)
                    {
                        content += $"<br/><br/>{a.Phone}<br/>";
                    }
                    if (!allAddresses)
                    {
                        break;
                    }
                }
            }

            return content;
        }

        async void Map_Button_Clicked(object sender, EventArgs e)
        {
            if (responseModel == null)
            {
                return;
            }
            var mapPage = new MapPage();
            if (!App.ConnectionHelper.IsConnected)
            {
                await this.DisplayAlert("No Network Connection", "Some features of Derm A to Z require an active network connection. Please check your connection and try again.", "Okay");
                return;
            }
            // The map gets only the first address, with no company or phone, as one URL-escaped
            // line. For example "1 Main St<br/>Springfield, IL 62701<br/>US" becomes "1 Main St
            // Springfield, IL 62701 US" before escaping.
            mapPage.SetDataModel(responseModel, Uri.EscapeDataString(GetContactString(responseModel, false, false).Replace("<br/>", " ")));
            await Navigation.PushAsync(mapPage);
        }

        bool IsFavorite()
        {
            // The favorite is stored as the whole serialized profile, and an empty string means no
            // favorite is set.
            var favorite = App.StorageHelper.GetString("FavoriteDerm");
            // Only the ProfileID values are compared, so a stored copy with older field values
            // still counts as this favorite.
            return !string.IsNullOrEmpty(favorite) && JsonConvert.DeserializeObject<DermProfile>(favorite)?.ProfileID == responseModel.ProfileID;
        }

        void Favorite_Button_Clicked(object sender, EventArgs e)
        {
            if (responseModel == null)
            {
                return;
            }
            if (IsFavorite())
            {
                // Clearing writes an empty string instead of deleting the key, which IsFavorite
                // reads as no favorite.
                App.StorageHelper.Set("FavoriteDerm", "");
                FavoriteButton.Text = "Set as My Favorite";
            }
            else
            {
                // Saving this profile replaces any earlier favorite, since only one value is
                // stored under this key.
                App.StorageHelper.Set("FavoriteDerm", JsonConvert.SerializeObject(responseModel));
                FavoriteButton.Text = "Remove Favorite";
                DisplayAlert("Phsyician Favorited", responseModel.DisplayName + " is now your preferred physician. This doctor will be the home page for Find a Derm the next time you restart the app.", "Okay");
            }
        }
    }
}

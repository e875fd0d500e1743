/*
 * Finds a location, turns it into a postal code through the Google geocoding API, then fetches
 * that zip's daily UV index from the EPA Envirofacts service and maps the number to a category
 * label and advice text. The constructor starts from a saved zip code if one is stored, or from
 * the device position otherwise. Both paths go through GetAddressAsync, which calls
 * PopulateFieldsForStreetAddress, which calls GetUvIndexForZipCode. Every result lands in a single
 * UvIndexModel through change-notifying properties. The view is told through
 * ChangeLocationDelegate when it should show or hide zip entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using TelleDex.Helpers;
using TelleDex.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

namespace TelleDex.ViewModels
{
    public class UVIndexViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for every bound property below. The getters tolerate null, but the setters
        /// write through it directly.
        /// </summary>
        UvIndexModel _model;
        /// <summary>
        /// Assigned from outside. Until it is set, submitting a zip code does nothing.
        /// </summary>
        public ZipCodeValidatorBehavior ZipcodeValidator { get; set; }
        public delegate void ChangeLocationButtonPressed();
        /// <summary>
        /// Invoked when the user asks to change location, after a valid zip is submitted, and when
        /// reading the device position fails.
        /// </summary>
        public ChangeLocationButtonPressed ChangeLocationDelegate { get; set; }


        /// <summary>
        /// Advice texts chosen by the UV thresholds in GetUvIndexForZipCode, from Low (below 3) up
        /// to Extreme (11 and above).
        /// </summary>
        string LowIndexDescription = "Even on low UV days, it’s important to wear sunscreen. Apply sunscreen that is broad spectrum, SPF 30+, and water-resistant.";
        string ModerateIndexDescription = "Protect your skin today. Apply sunscreen that is broad spectrum, SPF 30+, and water-resistant. Wear a wide-brimmed hat and sunglasses. When possible, wear long sleeves and pants.";
        string HighIndexDescription = "You can reduce your risk for skin cancer with sun protection. Seek shade between 10 a.m. and 2 p.m. Wear sunscreen, a wide-brimmed hat, and sunglasses. Sunscreen should be broad spectrum, SPF 30+, and water-resistant. When possible, wear long sleeves and pants.";
        string VeryHighIndexDescription = "The sun’s rays are strong. Protect your skin by seeking shade between 10 a.m. and 2 p.m. Sunscreen, a wide-brimmed hat, and sunglasses are essential. Sunscreen should be broad spectrum, SPF 30+, and water-resistant. When possible, wear long sleeves and pants. ";
        string ExtremeIndexDescription = "Take extra precautions when enjoying the outdoors today. To protect your skin, seek shade between 10 a.m. and 2 p.m., when the sun’s rays are strongest. Apply sunscreen that is broad spectrum, SPF 30+, and water-resistant. Reapply it at least every 2 hours. Wear a wide-brimmed hat and sunglasses. When possible, wear long sleeves and pants. If you are around water, snow, or sand, it’s important to know that these intensify the sun’s harmful rays.";

        /// <summary>
        /// Neither lookup is awaited. Each runs until its first await and then returns, so the
        /// commands below are assigned while the HTTP requests are still pending.
        /// </summary>
        public UVIndexViewModel()
        {
             
            _model = new UvIndexModel();
            if (App.StorageHelper.GetString("ZipCode") != null)
            {
                GetIndexForZipcode(App.StorageHelper.GetString("ZipCode"));
            }
            else
            {
                GetIndexForLocation();
            }
            ChangeLocationTapCommand = new Command(OnChangeLocationTapped);
            ZipCodeEnteredCommand = new Command(OnZipCodeEnteredTapped);
        }

        

        /// <summary>
        /// Acts only when a validator is attached and reports the current entry as valid. The entry
        /// is cleared after the lookup starts, and the lookup has already received the old value.
        /// </summary>
        private void OnZipCodeEnteredTapped(object obj)
        {
            if (ZipcodeValidator != null && ZipcodeValidator.IsValid)
            {
                ChangeLocationDelegate?.Invoke();
                GetIndexForZipcode(ZipCode);
                ZipCode = "";
            }
        }

        private void OnChangeLocationTapped(object obj)
        {
            ChangeLocationDelegate?.Invoke();
        }

        /// <summary>
        /// The zip is geocoded rather than sent straight to the UV service. This lets Location be
        /// filled in, and the zip sent on for the UV lookup is the postal code the geocoder
        /// returns.
        /// </summary>
        async void GetIndexForZipcode(string zipcode)
        {
            await GetAddressAsync(null, zipcode);  
        }

        

        async void GetIndexForLocation()
        {
            // GetLocationAsync has already fallen back to the stored zip and notified the view
            // when this is null.
            var location = await GetLocationAsync();
            if (location == null)
                return;
           
            await GetAddressAsync(location, null);
        }

        /// <summary>
        /// Uses the first component tagged locality as the displayed place name. It fetches the UV
        /// index only when a component tagged postal_code exists, so a result without one updates
        /// at most Location.
        /// </summary>
        void PopulateFieldsForStreetAddress(Result streetAddress)
        {
            if (streetAddress == null || streetAddress.address_components == null || streetAddress.address_components.Count == 0)
                return;

            if (streetAddress.address_components.Any(n => n.types.Contains("locality")))
            {
                var locality = streetAddress.address_components.First(n => n.types.Contains("locality"));
                Location = locality.long_name;
            }
            if (streetAddress.address_components.Any(n => n.types.Contains("postal_code")))
            {
                var postalCode = streetAddress.address_components.First(n => n.types.Contains("postal_code"));
                GetUvIndexForZipCode(postalCode.long_name);
            }
        }
        /// <summary>
        /// The zip is saved before the request, so it becomes the startup location next time even
        /// if the UV lookup fails. It is saved again on success.
        /// </summary>
        async void GetUvIndexForZipCode(string zipCode)
        {
            var dialog = UserDialogs.Instance.Loading("Getting UV Index...");

            App.StorageHelper.Set("ZipCode", zipCode);

            var url = $"https://iaspub.epa.gov/enviro/efservice/getEnvirofactsUVDAILY/ZIP/{zipCode}/JSON";

            using (var client = new HttpClient())
            {
                var response = await client.TryGetStringAsync(url);
                if (response != null)
                {
                    // The response is a JSON array, and only its first element is used.
                    var deserialized = JsonConvert.DeserializeObject<List<UvIndexResponseItem>>(response);
                    if (deserialized != null && deserialized.Count > 0)
                    {
                        App.StorageHelper.Set("ZipCode", zipCode);

                        // Concatenating with an empty string turns the numeric index into its
                        // display text.
                        UvIndex = deserialized.First().UV_INDEX + "";
                        // Thresholds are checked from the highest down. For example, 7 fails the
                        // checks for 11 and 8 and passes the one for 6, giving "High". A value of
                        // 2 passes none and falls through to "Low".
                        if (deserialized.First().UV_INDEX >= 11)
                        {
                            UvIndexText = "Extreme";
                            UvIndexDescription = ExtremeIndexDescription;
                        }
                        else if (deserialized.First().UV_INDEX >= 8)
                        {
                            UvIndexText = "Very High";
                            UvIndexDescription = VeryHighIndexDescription;
                        }
                        else if (deserialized.First().UV_INDEX >= 6)
                        {
                            UvIndexText = "High";
                            UvIndexDescription = HighIndexDescription;
                        }
                        else if (deserialized.First().UV_INDEX >= 3)
                        {
                            UvIndexText = "Moderate";
                            UvIndexDescription = ModerateIndexDescription;
                        }
                        else
                        {
                            UvIndexText = "Low";
                            UvIndexDescription = LowIndexDescription;
                        }
                    }
                }
                dialog.Hide();
            }
        }

       /// <summary>
       /// A position takes priority over a zip code. The returned result is the first geocoder
       /// match tagged postal_code, and it is also pushed into the view model's fields as a side
       /// effect.
       /// </summary>
       async Task<Result> GetAddressAsync(Position position, string zipcode)
        {
            var dialog = UserDialogs.Instance.Loading("Getting Address...");
            var url = "";
            if (position != null)
            {
               url = $"https://maps.googleapis.com/maps/api/geocode/json?latlng={position.Latitude},{position.Longitude}";
            }
            else if (zipcode != null)
            {
                url = $"https://maps.googleapis.com/maps/api/geocode/json?address={zipcode}";
            }
            if (string.IsNullOrEmpty(url))
                return null;
            GoogleMapApiResponseObject addressObj = null;
            using (var client = new HttpClient())
            {
                var response = await client.TryGetStringAsync(url);
                if (response != null)
                {
                    addressObj = JsonConvert.DeserializeObject<GoogleMapApiResponseObject>(response);
                }
            }
            // Any status other than "OK" in any letter case, including an empty result set, is
            // treated as failure and yields null.
            if (addressObj == null || !addressObj.status.Equals("OK", StringComparison.OrdinalIgnoreCase))
            {
                dialog.Hide();
                return null;
            }

            // Only a result that is itself a postal-code entry is used, so results describing
            // streets or wider regions are skipped.
            var streetAddress = addressObj.results.Where(n => n.types.Contains("postal_code")).FirstOrDefault();
            if (streetAddress != null)
            {
                PopulateFieldsForStreetAddress(streetAddress);
            }
            dialog.Hide();
            return streetAddress;
        }

        /// <summary>
        /// Returns null on any failure. Before that it copies the stored zip, if there is one, into
        /// the entry field and invokes ChangeLocationDelegate so the view can ask for a zip
        /// instead.
        /// </summary>
        async Task<Position> GetLocationAsync()
        {
            var dialog = UserDialogs.Instance.Loading("Getting Location...");
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                var position = await locator.GetPositionAsync();
                // A null position is turned into an exception so it takes the same fallback path
                // as a geolocator error.
                if (position == null)
                    throw new InvalidOperationException("The device gave no position.");
                dialog.Hide();
                return position;
            }
            catch (Exception)
            {
                if (App.StorageHelper.GetString("ZipCode") != null)
                {
                    ZipCode = App.StorageHelper.GetString("ZipCode");
                }
                ChangeLocationDelegate?.Invoke();
            }
            dialog.Hide();
            return null;
        }

        /// <summary>
        /// Exposes the same model instance that the properties below read and write.
        /// </summary>
        public UvIndexModel Model
        {
            get { return _model; }
        }

        /// <summary>
        /// This and the following properties raise PropertyChanged only when the value actually
        /// changes, so repeated lookups with identical results do not refresh the UI.
        /// </summary>
        public string UvIndex
        {
            get { return _model?.UvIndex; }
            set
            {
                if (value == _model?.UvIndex)
                {
                    return;
                }

                _model.UvIndex = value;
                OnPropertyChanged(nameof(UvIndex));

            }
        }

        public string UvIndexText
        {
            get { return _model?.UvIndexText; }
            set
            {
                if (_model?.UvIndexText == value)
                {
                    return;
                }

                _model.UvIndexText = value;
                OnPropertyChanged(nameof(UvIndexText));

            }
        }


        public string UvIndexDescription
        {
            get { return _model?.UvIndexDescription; }
            set
            {
                if (value == _model?.UvIndexDescription)
                {
                    return;
                }

                _model.UvIndexDescription = value;
                OnPropertyChanged(nameof(UvIndexDescription));

            }
        }
        public string Location
        {
            get { return _model?.Location; }
            set
            {
                if (_model?.Location == value)
                {
                    return;
                }

                _model.Location = value;
                OnPropertyChanged(nameof(Location));

            }
        }
        /// <summary>
        /// Bound to the zip entry field. OnZipCodeEnteredTapped reads it and then clears it, and
        /// the location fallback fills it from storage.
        /// </summary>
        public string ZipCode
        {
            get { return _model?.ZipCode; }
            set
            {
                if (_model?.ZipCode == value)
                {
                    return;
                }

                _model.ZipCode = value;
                OnPropertyChanged(nameof(ZipCode));

            }
        }

        /// <summary>
        /// Assigned once in the constructor. The private setters keep the view from replacing them.
        /// </summary>
        public ICommand ChangeLocationTapCommand { private set; get; }
        public ICommand ZipCodeEnteredCommand { private set; get; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is checked for null first, so raising a change with no subscribers is a
        /// no-op.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }


}

/*
 * Mirrors the geocoding response JSON, with property names that match its keys as they stand: a
 * status, then results, each with address types, a formatted address, address components and a
 * latitude and longitude under geometry.location.
 */
using System.Collections.Generic;

namespace TelleDex.Models
{
    public class GoogleMapApiResponseObject
    {
        public string status { get; set; }
        public List<Result> results { get; set; }
    }

    public class Result
    {
        public List<string> types { get; set; }
        public string formatted_address { get; set; }
        public List<AddressComponent> address_components { get; set; }
        public Geometry geometry { get; set; }
    }

    public class AddressComponent
    {
        public string long_name { get; set; }
        public List<string> types { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }
}

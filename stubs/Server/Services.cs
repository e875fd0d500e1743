// Part of the stand-in server: the answers of each host, worked out from the data files beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
/// The real services can answer for any address or provider. Here every answer is worked out from
/// three data files read once at construction, so the hosts know only the places and dermatologists
/// listed there.
/// </summary>
class Services
{
    public static readonly string[] Hosts = { "maps.googleapis.com", "iaspub.epa.gov", "www.dermsearch.example", "www.dermdirectory.example", "www.skin-feeds.example" };

    readonly string data;
    readonly List<Place> places;
    readonly JsonArray dermatologists;
    readonly string[] specialties;

    public Services(string data)
    {
        this.data = data;
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        places = JsonSerializer.Deserialize<List<Place>>(File.ReadAllText(Path.Combine(data, "places.json")), options);
        dermatologists = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "dermatologists.json"))).AsArray();
        specialties = JsonSerializer.Deserialize<string[]>(File.ReadAllText(Path.Combine(data, "EVNEBEXSpecialties.json")));
    }

    public (string Status, string Type, string Content) Answer(string host, string method, string target, string body)
    {
        var uri = new Uri($"https://{host}{target}");
        var path = uri.AbsolutePath;
        var query = HttpUtility.ParseQueryString(uri.Query);
        switch (host)
        {
            case "maps.googleapis.com" when path == "/maps/api/geocode/json":
                // A latlng query always gets the nearest listed place, however far away. An
                // address gets the listed place whose zip, city or state name it contains, or
                // ZERO_RESULTS if there is none.
                return Json(query["latlng"] != null ? Geocode(Nearest(query["latlng"]), null) : Geocode(Resolve(query["address"] ?? ""), query["address"]));
            case "iaspub.epa.gov" when path.StartsWith("/enviro/efservice/getEnvirofactsUVDAILY/ZIP/"):
                return UvIndex(uri.Segments[^2].TrimEnd('/'));
            case "www.dermsearch.example" when method == "POST" && path == "/api/v2/findaderm/search":
                return Json(Search(JsonNode.Parse(body)));
            case "www.dermdirectory.example" when path.StartsWith("/api/v2/findaderm/profile/"):
                var profile = dermatologists.FirstOrDefault(n => (string)n["ProfileID"] == uri.Segments[^1]);
                return profile == null ? NotFound : Json(profile);
            case "www.skin-feeds.example" when File.Exists(Path.Combine(data, "feeds" + path)):
                return ("200 OK", "application/rss+xml", File.ReadAllText(Path.Combine(data, "feeds" + path)));
        }
        return NotFound;
    }

    static readonly (string, string, string) NotFound = ("404 Not Found", "text/plain", "Not found");

    static (string, string, string) Json(JsonNode node)
    {
        return ("200 OK", "application/json", node?.ToJsonString() ?? "null");
    }

    /// <summary>
    /// The place that a text names: by a 5-digit zip in it, else by a city name, else by a state's
    /// full name; null when it names none.
    /// </summary>
    Place Resolve(string text)
    {
        var zip = Regex.Match(text, @"(?<!\d)\d{5}(?!\d)").Value;
        return places.FirstOrDefault(n => n.Zip == zip)
            ?? places.FirstOrDefault(n => text.Contains(n.City, StringComparison.OrdinalIgnoreCase))
            ?? places.FirstOrDefault(n => text.Contains(n.StateName, StringComparison.OrdinalIgnoreCase));
    }

    Place Nearest(string latlng)
    {
        var parts = latlng.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        return places.OrderBy(n => Miles(parts[0], parts[1], n.Lat, n.Lng)).First();
    }

    /// <summary>
    /// A bare zip code or a position answers a postal_code result; a longer address a street_address.
    /// </summary>
    static JsonNode Geocode(Place place, string address)
    {
        if (place == null)
        {
            return new JsonObject { ["status"] = "ZERO_RESULTS", ["results"] = new JsonArray() };
        }
        var postalCode = address == null || Regex.IsMatch(address.Trim(), @"^\d{5}$");
        var result = new JsonObject
        {
            ["types"] = new JsonArray(postalCode ? "postal_code" : "street_address"),
            ["formatted_address"] = postalCode ? $"{place.City}, {place.State} {place.Zip}, USA" : Regex.Replace(address.Trim(), @"\s+", " "),
            ["address_components"] = new JsonArray(
                Component(place.Zip, place.Zip, "postal_code"),
                Component(place.City, place.City, "locality", "political"),
                Component(place.StateName, place.State, "administrative_area_level_1", "political")),
            ["geometry"] = new JsonObject { ["location"] = new JsonObject { ["lat"] = place.Lat, ["lng"] = place.Lng } }
        };
        return new JsonObject { ["status"] = "OK", ["results"] = new JsonArray(result) };
    }

    static JsonObject Component(string longName, string shortName, params string[] types)
    {
        return new JsonObject { ["long_name"] = longName, ["short_name"] = shortName, ["types"] = new JsonArray(types.Select(n => (JsonNode)n).ToArray()) };
    }

    /// <summary>
    /// The day's reading for a zip: none for an unknown zip, and a failure for a place that has no
    /// reading today.
    /// </summary>
    (string, string, string) UvIndex(string zip)
    {
        var answer = new JsonArray();
        var place = places.FirstOrDefault(n => n.Zip == zip);
        if (place != null)
        {
            if (place.Uv == null)
            {
                return ("503 Service Unavailable", "text/plain", "No reading today");
            }
            answer.Add(new JsonObject { ["ZIP_CODE"] = int.Parse(zip), ["UV_INDEX"] = place.Uv, ["UV_ALERT"] = place.Uv >= 6 ? 1 : 0 });
        }
        return Json(answer);
    }

    /// <summary>
    /// The dermatologists with every specialty asked for (picker indexes), nearest first. Location
    /// "0" means anywhere; otherwise it reads "City, State Zip", any part left out, and one that
    /// does not read so or names no known place finds none.
    /// </summary>
    JsonNode Search(JsonNode request)
    {
        var location = (string)request["Location"];
        var place = location == "0" || !Regex.IsMatch(location, @"^([^,]*,)?[^,\d]*?\s*(\b\d{5})?$") ? null : Resolve(location);
        var answer = new JsonArray();
        if (location != "0" && place == null)
        {
            return answer;
        }
        var wanted = request["Specialties"].AsArray().Select(n => specialties[int.Parse((string)n)]).ToList();
        var found = dermatologists
            .Where(n => wanted.All(s => n["Specialties"].AsArray().Any(h => (string)h == s)))
            .Select(n => (Profile: n, Address: n["Addresses"][0]))
            .Select(n => (n.Profile, n.Address, Distance: place == null ? 0 : Math.Round(Miles(place.Lat, place.Lng, (double)n.Address["Latitude"], (double)n.Address["Longitude"]), 1)))
            .OrderBy(n => n.Distance);
        foreach (var (profile, address, distance) in found)
        {
            answer.Add(new JsonObject
            {
                ["ProfileID"] = (string)profile["ProfileID"],
                ["DisplayName"] = $"{profile["FirstName"]} {profile["LastName"]}, {profile["Credentials"]}",
                ["DisplayLocation"] = $"{address["City"]}, {address["State"]}",
                ["Distance"] = distance
            });
        }
        return answer;
    }

    /// <summary>
    /// Great-circle distance in miles.
    /// </summary>
    static double Miles(double lat1, double lng1, double lat2, double lng2)
    {
        double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
            + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lng2 - lng1) / 2), 2);
        return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
    }

    record Place(string Zip, string City, string State, string StateName, double Lat, double Lng, int? Uv);
}

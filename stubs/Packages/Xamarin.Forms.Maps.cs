// Stand-in for the Xamarin.Forms.Maps package, which no registry here serves. A Map is a plain View
// that holds its pins and the region it shows; no renderer draws it. A host raises a pin's Clicked
// event through SendClicked when the pin is tapped.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public bool IsShowingUser { get; set; }

        public IList<Pin> Pins { get; } = new List<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan region)
        {
            VisibleRegion = region;
        }
    }

    public class Pin
    {
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public double Miles { get; private set; }

        public static Distance FromMiles(double miles)
        {
            return new Distance { Miles = miles };
        }
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan { Center = center, Radius = radius };
        }
    }
}

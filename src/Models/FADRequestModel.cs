/*
 * Carries a search's location text, float coordinates and an array of specialty names.
 */
namespace TelleDex.Models
{
    public class FADRequestModel
    {
        public string Location { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public string[] Specialties { get; set; }
    }
}

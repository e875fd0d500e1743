/*
 * Holds one dermatologist found by a search: profile ID, display name, display location and
 * distance.
 */
namespace TelleDex.Models
{
    public class FADResponseModel
    {
        public string ProfileID { get; set; }
        public string DisplayName { get; set; }
        public string DisplayLocation { get; set; }
        public double Distance { get; set; }
    }
}

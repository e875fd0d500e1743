/*
 * Holds UV index values as display strings for one location, plus the integer zip, index and alert
 * fields of a response item.
 */
using TelleDex.Models;

namespace TelleDex.ViewModels
{
    public class UvIndexModel
    {
        public string UvIndex { get; set; }
        public string UvIndexText { get; set; }
        public string UvIndexDescription { get; set; }
        public string Location { get; set; }
        public string ZipCode { get; set; }
    }

    public class UvIndexResponseItem
    {
        public int ZIP_CODE { get; set; }
        public int UV_INDEX { get; set; }
        public int UV_ALERT { get; set; }
    }

}

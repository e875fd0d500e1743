/*
 * Defines the main menu's entries. Each item carries a title, a description and an icon file, and
 * the data source builds the list of three entries anew on each call.
 */
using System.Collections.Generic;

namespace TelleDex
{
    public class MainMenuItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconName { get; set; }
        public string Destination { get; set; }
        public bool isNode { get; set; }
    }

    public static class MainMenuListDataSource
    {
        /// <summary>
        /// The entries of the main menu; MenuPage opens a page by the entry's title.
        /// </summary>
        public static List<MainMenuItem> GetMenuItems()
        {
            // None of the entries sets Destination or isNode, so they stay null and false. A new
            // list is returned on every call, so a caller that changes it affects no other caller.
            return new List<MainMenuItem>
            {
                new MainMenuItem { Title = "Dermatology A to Z", IconName = "final_icon_az.png", Description = "Read about skin, hair and nail conditions and how to care for them." },
                new MainMenuItem { Title = "Find a Dermatologist", IconName = "find_derm_icon.png", Description = "Search for a board-certified dermatologist near you." },
                new MainMenuItem { Title = "UV Index", IconName = "sun_icon.png", Description = "See today's UV index and how to protect your skin." }
            };
        }
    }
}

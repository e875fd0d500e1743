/*
 * Extension helpers that act as a user on a Phone: start it, pick a list item by predicate, tap a
 * view or press a button by its text. Every action after start runs through phone.Do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelleDex.Host;
using Xamarin.Forms;
using Xunit;

// Forms keeps statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelleDex.Tests
{
    /// <summary>
    /// What a user's finger does on the stand-in phone.
    /// </summary>
    static class Finger
    {
        public static Phone StartPhone(bool airplaneMode = false, string position = null, string propertiesFile = null)
        {
            // Setting null removes the variable, so a position from an earlier test does not carry
            // over.
            Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", position);
            // Without a given file each phone gets a new temp properties file and does not see
            // values saved by other phones.
            return Phone.Start(propertiesFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), airplaneMode);
        }

        public static void Choose(this Phone phone, string listName, Func<MainMenuItem, bool> match)
        {
            var list = phone.Top.FindByName<ListView>(listName);
            // First throws if no item matches.
            phone.Do(() => list.SelectedItem = list.ItemsSource.Cast<MainMenuItem>().First(match));
        }

        public static void Tap(this Phone phone, View view)
        {
            // The view's first gesture recognizer must be a TapGestureRecognizer, or the cast
            // throws.
            phone.Do(() => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view));
        }

        public static void Press(this Phone phone, Page page, string text)
        {
            phone.Do(() => Descendants(page).OfType<Button>().First(n => n.Text == text).SendClicked());
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            // Depth-first, each element before its children; Press takes the first matching button
            // in this order.
            return ((IElementController)element).LogicalChildren.SelectMany(n => new[] { n }.Concat(Descendants(n)));
        }
    }
}

// The start, as the phone's launcher does it: it sets up the stand-in platform, starts the app and
// prints what the first screen shows.
using System;
using System.IO;
using TelleDex;
using TelleDex.Host;
using Xamarin.Forms;

var propertiesFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelleDex", "properties.json");
var phone = Phone.Start(propertiesFile);
foreach (MainMenuItem item in phone.Top.FindByName<ListView>("MainMenuListView").ItemsSource)
{
    Console.WriteLine($"[{item.IconName}] {item.Title}: {item.Description}");
}

/*
 * Declares a view model with only an empty parameterless constructor and no members.
 */
using TelleDex.Models;
using TelleDex.Views;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace TelleDex.ViewModels
{
    public class FindDermViewModel
    {

        public FindDermViewModel()
        {
        }


    }
}

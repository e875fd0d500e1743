/*
 * Shows dermatologist search results: SetItems appends items to an observable collection bound to
 * the list, and selecting a row opens its details page if a network connection exists.
 */
using TelleDex.Models;
using TelleDex.ViewModels;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TelleDex.Views
{
	public partial class FindDermResultsPage : ContentPage
	{

		public ObservableCollection<FADResponseModel> DataModel { get; set; }

		public FindDermResultsPage()
		{
			InitializeComponent();

			Header.HeadingLabelText = "Find a Dermatologist";
			ImgBack.BindingContext = new BackButtonViewModel(this, ImgBack);

			NavigationPage.SetHasNavigationBar(this, false);

			// Bound once here, so SetItems must add to this same instance for the list to update.
			DataModel = new ObservableCollection<FADResponseModel>();
			ResultsListView.ItemsSource = DataModel;

			ResultsListView.ItemSelected += async (sender, e) =>
			{
				if (e.SelectedItem == null)
				{ return; }

				if (!App.ConnectionHelper.IsConnected)
				{
					await DisplayAlert("No Network Connection", "Some features of Derm A to Z require an active network connection. Please check your connection and try again.", "Okay");
					return;
				}

				var page = new FindDermDetailsPage(e.SelectedItem as FADResponseModel);
				((ListView)sender).SelectedItem = null;
				await Navigation.PushAsync(page);
			};
		}

		internal void SetItems(List<FADResponseModel> responseList)
		{
			foreach (var item in responseList)
			{
				DataModel.Add(item);
			}
		}
	}
}

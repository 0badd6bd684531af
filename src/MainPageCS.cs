/*
 * Builds the app's master-detail shell: a MasterPageCS menu as master, and a navigation stack that
 * starts at LoginScreen as detail, swapped whenever a menu entry is picked.
 */
using System;
using Xamarin.Forms;

namespace App1
{
	public class MainPageCS : MasterDetailPage
	{	
		MasterPageCS masterPage;

		public MainPageCS()
		{
            masterPage = new MasterPageCS();
            var loginPage = new NavigationPage(new LoginScreen());
            Master = masterPage;
            Detail = loginPage;
            masterPage.ListView.ItemSelected += OnItemSelected;

			if (Device.OS == TargetPlatform.Windows)
			{
				Master.Icon = "swap.png";
			}
		}

		/// <summary>
		/// Entries without a TargetType are ignored. Otherwise a page is made through its
		/// parameterless constructor, the selection is cleared so the same entry can fire again,
		/// and the menu is closed.
		/// </summary>
		void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as MasterPageItem;
			if (item != null && item.TargetType != null)
			{
				Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
				masterPage.ListView.SelectedItem = null;
				IsPresented = false;
			}
		}
	}
}

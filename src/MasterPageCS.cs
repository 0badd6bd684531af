/*
 * Builds the side menu: a ListView of three MasterPageItem entries, each drawn as an ImageCell
 * bound to Title and IconSource. The list is exposed through the ListView property so MainPageCS
 * can handle selections.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace App1
{
	public class MasterPageCS : ContentPage
	{
		ListView listView;

		public ListView ListView { get { return listView; } }
		
		public MasterPageCS()
		{
			var masterPageItems = new List<MasterPageItem>();
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Add New Venue",
			});
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Selection 2",
			});
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Selection 3",
			});
			// The entries set neither IconSource nor TargetType, so the cells show text only and
			// MainPageCS's null check ignores selecting them.
			listView = new ListView
			{ 
				ItemsSource = masterPageItems,
				ItemTemplate = new DataTemplate(() =>
				{
					var imageCell = new ImageCell();
					imageCell.SetBinding(TextCell.TextProperty, "Title");
					imageCell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
					return imageCell;
				}),
				VerticalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None
			};
			
			Padding = new Thickness(0, 40, 0, 0);
			Title = "Our Apps";
			Content = new StackLayout
			{ 
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					listView
				}
			};
		}
	}
}

/*
 * Builds in code the view for one grievance progress entry: labels bound by property name to each
 * row's data, styled through dynamic resource keys, and nested inside a bordered white card.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using SQLite;
using SkiaSharp;
using Xamarin.Forms.Xaml;
using Plugin.LocalNotifications;


namespace LormeLin.Modules.GRIEVANCEDG
{
	public partial class ListGrievanceDG : ContentPage
	{
		// Builds one row of the progress list: date, remarks, authority and coloured status.
		private static object LoadProgressItemTemplate()
		{
			var dateLabel = new Label();
			// Text comes from the row's "datetime" property, while colour and style are looked up
			// by resource key at runtime, so they follow changes to those resources.
			dateLabel.SetBinding(Label.TextProperty, "datetime");
			dateLabel.SetDynamicResource(Label.TextColorProperty, "labelColor");
			dateLabel.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
			dateLabel.FontSize = 15;

			// EndAndExpand pushes the date to the card's right edge.
			var dateLayout = new StackLayout
			{
				Margin = new Thickness(5, 5, 5, 5),
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			dateLayout.Children.Add(dateLabel);

			var remarksLabel = new Label();
			remarksLabel.SetBinding(Label.TextProperty, "statusremarks");
			remarksLabel.SetDynamicResource(VisualElement.StyleProperty, "backgroundStyle");
			remarksLabel.FontSize = 17;
			remarksLabel.SetDynamicResource(Label.TextColorProperty, "btnColorRegister");
			// Long remarks wrap onto more lines instead of being cut off.
			remarksLabel.LineBreakMode = LineBreakMode.WordWrap;

			var remarksLayout = new StackLayout
			{
				Margin = new Thickness(5, 5, 5, 5)
			};
			remarksLayout.Children.Add(remarksLabel);

			var authorLabel = new Label();
			authorLabel.SetBinding(Label.TextProperty, "authname");
			authorLabel.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
			authorLabel.SetDynamicResource(Label.TextColorProperty, "labelColor");
			authorLabel.FontSize = 15;
			authorLabel.FontAttributes = FontAttributes.Bold;
			authorLabel.HorizontalOptions = LayoutOptions.StartAndExpand;

			var statusLabel = new Label { StyleId = "lbl_status" };
			statusLabel.SetBinding(Label.TextProperty, "status");
			statusLabel.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
			// Unlike the other labels, the colour is bound to the row's "statusColor" value, so
			// each entry can show its own status colour.
			statusLabel.SetBinding(Label.TextColorProperty, "statusColor");
			statusLabel.HorizontalOptions = LayoutOptions.EndAndExpand;

			// The author is StartAndExpand and the status EndAndExpand, so they sit at opposite
			// ends of one line.
			var footerLayout = new StackLayout
			{
				Margin = new Thickness(5, 5, 5, 5),
				Orientation = StackOrientation.Horizontal
			};
			footerLayout.Children.Add(authorLabel);
			footerLayout.Children.Add(statusLabel);

			// Opaque white. The 5-unit margin leaves a band of "listBorderColor" from borderLayout
			// showing around the card, which forms the border.
			var cardLayout = new StackLayout
			{
				BackgroundColor = new Color(1, 1, 1, 1),
				Margin = new Thickness(5, 5, 5, 5)
			};
			cardLayout.Children.Add(dateLayout);
			cardLayout.Children.Add(remarksLayout);
			cardLayout.Children.Add(footerLayout);

			var borderLayout = new StackLayout();
			borderLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "listBorderColor");
			borderLayout.Children.Add(cardLayout);

			var grid = new Grid
			{
				Padding = new Thickness(2)
			};
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.Children.Add(borderLayout);

			// Each call builds a new ViewCell and view tree, so rows share no controls.
			return new ViewCell { View = grid };
		}
	}
}

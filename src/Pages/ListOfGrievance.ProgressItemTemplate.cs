/*
 * Builds the visual row for one progress entry in the grievance list: a ViewCell holding a padded
 * grid, a colored border stack and a white inner stack with a date line, a remarks line and an
 * author/status row. Every label's text binds to a property of the row's binding context
 * (datetime, statusremarks, authname, status), so the cell shows whatever item the list assigns to
 * it. Colors and styles come from dynamic resources, so they follow later changes to the resource
 * dictionaries. The status label's color instead binds to the item's statusColor, and the label is
 * registered by name in a scope owned by the cell.
 */
#pragma warning disable 105
using Xamarin.Forms;

using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.LocalNotifications;
#pragma warning restore 105

namespace LormeLin.Pages
{
	public partial class ListOfGrievance : global::Xamarin.Forms.ContentPage
	{
		private sealed partial class ProgressItemTemplate {
			internal ListOfGrievance root;

			/// <summary>
			/// Each call builds a new cell with its own controls, so no control instance is shared
			/// between rows.
			/// </summary>
			internal object LoadDataTemplate() {
				var cell = new global::Xamarin.Forms.ViewCell ();
				// A separate name scope per cell lets every row register "lbl_status" without the
				// names clashing across rows or with the page.
				var nameScope = new global::Xamarin.Forms.Internals.NameScope ();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (cell, nameScope);

				var layout = new global::Xamarin.Forms.Grid ();
				layout.Padding = new global::Xamarin.Forms.Thickness (2);
				layout.ColumnDefinitions.Add (new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });
				layout.RowDefinitions.Add (new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star });

				var border = new global::Xamarin.Forms.StackLayout ();
				// The outer stack carries the border color and the inner white stack sits inside
				// it with a 5-unit margin, so a 5-unit frame of that color shows on every side.
				border.SetDynamicResource (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "listBorderColor");

				var view = new global::Xamarin.Forms.StackLayout ();
				view.BackgroundColor = global::Xamarin.Forms.Color.White;
				view.Margin = new global::Xamarin.Forms.Thickness (5, 5, 5, 5);

				var dateLayout = new global::Xamarin.Forms.StackLayout ();
				dateLayout.Margin = new global::Xamarin.Forms.Thickness (5, 5, 5, 5);
				// EndAndExpand pushes the date to the right edge of the row.
				dateLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
				var dateLabel = new global::Xamarin.Forms.Label ();
				dateLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, "datetime");
				dateLabel.SetDynamicResource (global::Xamarin.Forms.Label.TextColorProperty, "labelColor");
				dateLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "listviewlabel");
				dateLabel.FontSize = 15;
				dateLayout.Children.Add (dateLabel);
				view.Children.Add (dateLayout);

				var remarksLayout = new global::Xamarin.Forms.StackLayout ();
				remarksLayout.Margin = new global::Xamarin.Forms.Thickness (5, 5, 5, 5);
				var remarksLabel = new global::Xamarin.Forms.Label ();
				remarksLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, "statusremarks");
				remarksLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "backgroundStyle");
				remarksLabel.FontSize = 17;
				remarksLabel.SetDynamicResource (global::Xamarin.Forms.Label.TextColorProperty, "btnColorRegister");
				// WordWrap lets long remarks wrap onto further lines instead of being cut off.
				remarksLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
				remarksLayout.Children.Add (remarksLabel);
				view.Children.Add (remarksLayout);

				var statusLayout = new global::Xamarin.Forms.StackLayout ();
				statusLayout.Margin = new global::Xamarin.Forms.Thickness (5, 5, 5, 5);
				statusLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				var authNameLabel = new global::Xamarin.Forms.Label ();
				authNameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, "authname");
				authNameLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "listviewlabel");
				authNameLabel.SetDynamicResource (global::Xamarin.Forms.Label.TextColorProperty, "labelColor");
				authNameLabel.FontSize = 15;
				authNameLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
				// StartAndExpand on the author and EndAndExpand on the status place them at
				// opposite ends of the same horizontal row.
				authNameLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
				statusLayout.Children.Add (authNameLabel);

				var lbl_status = new global::Xamarin.Forms.Label ();
				((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName ("lbl_status", lbl_status);
				// StyleId falls back to the registered name only when nothing has set it yet.
				if (lbl_status.StyleId == null)
					lbl_status.StyleId = "lbl_status";
				lbl_status.SetBinding (global::Xamarin.Forms.Label.TextProperty, "status");
				lbl_status.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "listviewlabel");
				// Binding the text color to the item's statusColor lets each row color its status
				// differently; the bound value has to be a Color or convertible to one.
				lbl_status.SetBinding (global::Xamarin.Forms.Label.TextColorProperty, "statusColor");
				lbl_status.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
				statusLayout.Children.Add (lbl_status);
				view.Children.Add (statusLayout);

				border.Children.Add (view);
				layout.Children.Add (border);
				cell.View = layout;
				return cell;
			}
		}
	}
}

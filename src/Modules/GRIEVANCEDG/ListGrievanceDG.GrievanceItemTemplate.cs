/*
 * Builds, in code, the visual tree for one row of a grievance list: a ViewCell holding a one-cell
 * grid, a colored border stack and a white card with header, type, details, footer, spacer and
 * attachment sections. LoadDataTemplate first creates every element and registers two of them by
 * name. It then sets their properties and nests the children, with the card's sections added in
 * display order. Text, status color, attachment source and image visibility come from bindings to
 * the row's binding context. Styles and most colors are dynamic resources looked up by key, so
 * changing those resources restyles rows that are already shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LormeLin.Modules.GRIEVANCEDG
{
	public partial class ListGrievanceDG : ContentPage
	{
        private sealed partial class GrievanceItemTemplate
        {
            /// <summary>
            /// Builds a new ViewCell on every call and caches nothing, so each row gets its own
            /// elements and bindings. The binding paths are resolved against the BindingContext the
            /// list assigns to the cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ColumnDefinition col0 = new ColumnDefinition();
                RowDefinition row0 = new RowDefinition();
                Label gidLabel = new Label();
                Label dateLabel = new Label();
                StackLayout headerStack = new StackLayout();
                Label typeLabel = new Label();
                StackLayout typeStack = new StackLayout();
                Label detailsLabel = new Label();
                StackLayout detailsStack = new StackLayout();
                Label authorityLabel = new Label();
                Label statusLabel = new Label();
                StackLayout footerStack = new StackLayout();
                StackLayout spacerStack = new StackLayout();
                Image attachmentImage = new Image();
                StackLayout attachmentStack = new StackLayout();
                StackLayout cardStack = new StackLayout();
                StackLayout borderStack = new StackLayout();
                Grid grid = new Grid();
                ViewCell viewCell = new ViewCell();
                NameScope nameScope = new NameScope();
                // Each cell gets its own name scope so lbl_status and attachmentImage resolve within
                // this row only; without it, repeated rows would register the same names in one scope.
                NameScope.SetNameScope(viewCell, nameScope);
                ((INameScope)nameScope).RegisterName("lbl_status", statusLabel);
                // StyleId is filled in only while it is still null, so an id set earlier is kept.
                // A freshly created label has none, so it takes its registered name.
                if (statusLabel.StyleId == null) {
                    statusLabel.StyleId = "lbl_status";
                }
                ((INameScope)nameScope).RegisterName("attachmentImage", attachmentImage);
                if (attachmentImage.StyleId == null) {
                    attachmentImage.StyleId = "attachmentImage";
                }
                // The 2-unit padding on every side insets the border stack from the edges of the
                // cell.
                grid.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness(2, 2, 2, 2));
                // "*" converts to a star length of 1, so the single column and the single row take
                // all the available space.
                col0.SetValue (ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                grid.ColumnDefinitions.Add (col0);
                row0.SetValue (RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                grid.RowDefinitions.Add (row0);
                // The border stack shows only where the card's 5-unit margin leaves it uncovered.
                // This draws a 5-unit frame in the listBorderColor resource around the card.
                borderStack.SetDynamicResource (VisualElement.BackgroundColorProperty, "listBorderColor");
                // Color(1, 1, 1, 1) is opaque white, with each RGBA component in the 0 to 1 range.
                cardStack.SetValue (VisualElement.BackgroundColorProperty, new Color(1, 1, 1, 1));
                cardStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                headerStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                // In a horizontal stack, StartAndExpand on the id and EndAndExpand on the date
                // push the two labels to opposite ends of the header.
                headerStack.SetValue (StackLayout.OrientationProperty, StackOrientation.Horizontal);
                gidLabel.SetBinding (Label.TextProperty, "gid");
                gidLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                gidLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                // FontSize is set as a local value, so it takes precedence over any font size the
                // listviewlabel style sets.
                gidLabel.FontSize = 15;
                gidLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                headerStack.Children.Add (gidLabel);
                dateLabel.SetBinding (Label.TextProperty, "date");
                dateLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                dateLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                dateLabel.FontSize = 15;
                dateLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                headerStack.Children.Add (dateLabel);
                cardStack.Children.Add (headerStack);
                typeStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                typeLabel.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                typeLabel.SetBinding (Label.TextProperty, "grievanceType");
                typeLabel.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                typeLabel.SetValue (Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                // WordWrap lets long grievance types span several lines.
                typeLabel.SetValue (Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                typeStack.Children.Add (typeLabel);
                cardStack.Children.Add (typeStack);
                detailsStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                detailsLabel.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                detailsLabel.SetBinding (Label.TextProperty, "grievanceDetails");
                detailsLabel.FontSize = 17;
                detailsLabel.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                detailsLabel.SetValue (Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                detailsStack.Children.Add (detailsLabel);
                cardStack.Children.Add (detailsStack);
                footerStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                footerStack.SetValue (StackLayout.OrientationProperty, StackOrientation.Horizontal);
                authorityLabel.SetBinding (Label.TextProperty, "authname");
                authorityLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                authorityLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                authorityLabel.FontSize = 15;
                authorityLabel.SetValue (Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                authorityLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                footerStack.Children.Add (authorityLabel);
                statusLabel.SetBinding (Label.TextProperty, "status");
                statusLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                // The text color is bound rather than taken from a resource, so each row colors
                // its status from its own statusColor value.
                statusLabel.SetBinding (Label.TextColorProperty, "statusColor");
                statusLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                footerStack.Children.Add (statusLabel);
                cardStack.Children.Add (footerStack);
                // The spacer has no children, so it adds only its margins as blank space between
                // the footer and the attachment.
                spacerStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                cardStack.Children.Add (spacerStack);
                attachmentStack.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                attachmentImage.SetBinding (Image.SourceProperty, "attachment");
                // With IsVisible bound to visibility, a row can hide its image. A hidden element
                // takes no layout space, so the 500 by 500 request applies only when the image is
                // visible.
                attachmentImage.SetBinding (VisualElement.IsVisibleProperty, "visibility");
                // HeightRequest and WidthRequest are requests, so the layout can still give the
                // image less room than 500 by 500.
                attachmentImage.SetValue (VisualElement.HeightRequestProperty, 500.0);
                attachmentImage.SetValue (VisualElement.WidthRequestProperty, 500.0);
                attachmentStack.Children.Add (attachmentImage);
                cardStack.Children.Add (attachmentStack);
                // The card goes inside the border, the border inside the grid, and the grid
                // becomes the cell's view.
                borderStack.Children.Add (cardStack);
                grid.Children.Add (borderStack);
                viewCell.View = grid;
                return viewCell;
            }
        }
    }
}

/*
 * Builds, in code, the row layout for a list of grievances. LoadDataTemplate creates a new
 * ViewCell holding a grid, a bordered white card, and stacked sections for a header, the type, the
 * details, a footer and an attachment image. All text, the status colour and the image come from
 * bindings on each row's binding context, so the cell holds no data of its own. Other colours and
 * styles are dynamic resources, so they follow whatever the resource dictionaries hold at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace LormeLin.Modules.VIGILANCE
{
	public partial class ListGrievanceVigilance : ContentPage {
        private sealed partial class GrievanceItemTemplate
        {
            /// <summary>
            /// Each call builds and returns a separate ViewCell with nothing cached between calls,
            /// so no two rows share controls.
            /// </summary>
            internal object LoadDataTemplate ()
            {
                // All views are created first and wired together afterwards. Only the order of the
                // Children.Add calls sets the on-screen order, not the order of creation.
                var gidLabel = new Label();
                var dateLabel = new Label();
                var headerStack = new StackLayout();
                var typeLabel = new Label();
                var typeStack = new StackLayout();
                var detailsLabel = new Label();
                var detailsStack = new StackLayout();
                var authorityLabel = new Label();
                var statusLabel = new Label();
                var footerStack = new StackLayout();
                var spacerStack = new StackLayout();
                var attachmentImage = new Image();
                var attachmentStack = new StackLayout();
                var cardStack = new StackLayout();
                var borderStack = new StackLayout();
                var grid = new Grid();
                var viewCell = new ViewCell();

                // The cell gets its own name scope so that "lbl_status" and "attachmentImage" resolve
                // inside each row; without it, repeated rows would register the same names in one scope.
                var nameScope = new NameScope();
                NameScope.SetNameScope (viewCell, nameScope);
                ((INameScope)nameScope).RegisterName ("lbl_status", statusLabel);
                // StyleId is given the same string as the registered name, so both ways of
                // identifying the element agree.
                statusLabel.StyleId = "lbl_status";
                ((INameScope)nameScope).RegisterName ("attachmentImage", attachmentImage);
                attachmentImage.StyleId = "attachmentImage";

                // With one star column and one star row, the single child fills the cell minus the
                // 2-unit padding.
                grid.Padding = new Thickness (2);
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

                // The card sits inside this stack with a 5-unit margin, so this resource colour
                // shows as a 5-unit frame around the white card.
                borderStack.SetDynamicResource (VisualElement.BackgroundColorProperty, "listBorderColor");

                // Opaque white is fixed here rather than taken from a resource, so it does not
                // follow resource changes.
                cardStack.BackgroundColor = new Color (1, 1, 1, 1);
                cardStack.Margin = new Thickness (5, 5, 5, 5);

                headerStack.Margin = new Thickness (5, 5, 5, 5);
                headerStack.Orientation = StackOrientation.Horizontal;
                gidLabel.SetBinding (Label.TextProperty, "gid");
                // The explicit TextColor and FontSize are local values, which take precedence over
                // any setters for the same properties in the "listviewlabel" style.
                gidLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                gidLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                gidLabel.FontSize = 15;
                // StartAndExpand on the id and EndAndExpand on the date share the spare width,
                // which pushes the date to the right edge.
                gidLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                headerStack.Children.Add (gidLabel);
                dateLabel.SetBinding (Label.TextProperty, "date");
                dateLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                dateLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                dateLabel.FontSize = 15;
                dateLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                headerStack.Children.Add (dateLabel);
                cardStack.Children.Add (headerStack);

                typeStack.Margin = new Thickness (5, 5, 5, 5);
                typeLabel.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                typeLabel.SetBinding (Label.TextProperty, "grievanceType");
                typeLabel.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                typeLabel.FontAttributes = FontAttributes.Bold;
                // WordWrap lets long text run onto several lines instead of being cut off.
                typeLabel.LineBreakMode = LineBreakMode.WordWrap;
                typeStack.Children.Add (typeLabel);
                cardStack.Children.Add (typeStack);

                detailsStack.Margin = new Thickness (5, 5, 5, 5);
                detailsLabel.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                detailsLabel.SetBinding (Label.TextProperty, "grievanceDetails");
                detailsLabel.FontSize = 17;
                detailsLabel.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                detailsLabel.LineBreakMode = LineBreakMode.WordWrap;
                detailsStack.Children.Add (detailsLabel);
                cardStack.Children.Add (detailsStack);

                footerStack.Margin = new Thickness (5, 5, 5, 5);
                footerStack.Orientation = StackOrientation.Horizontal;
                authorityLabel.SetBinding (Label.TextProperty, "authname");
                authorityLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                authorityLabel.SetDynamicResource (Label.TextColorProperty, "labelColor");
                authorityLabel.FontSize = 15;
                authorityLabel.FontAttributes = FontAttributes.Bold;
                authorityLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                footerStack.Children.Add (authorityLabel);
                statusLabel.SetBinding (Label.TextProperty, "status");
                statusLabel.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                // Unlike the other labels, the text colour is bound to row data, so each row can
                // colour its status differently. The bound value must be usable as a Color.
                statusLabel.SetBinding (Label.TextColorProperty, "statusColor");
                statusLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                footerStack.Children.Add (statusLabel);
                cardStack.Children.Add (footerStack);

                // This stack has no children, so it only adds its 5-unit top and bottom margins as
                // a gap between the footer and the attachment.
                spacerStack.Margin = new Thickness (5, 5, 5, 5);
                cardStack.Children.Add (spacerStack);

                attachmentStack.Margin = new Thickness (5, 5, 5, 5);
                attachmentImage.SetBinding (Image.SourceProperty, "attachment");
                // When "visibility" is false, the stack leaves the hidden image out of layout, but
                // its containing stack still keeps its margins.
                attachmentImage.SetBinding (VisualElement.IsVisibleProperty, "visibility");
                // These are size requests of 500 by 500, which the layout may reduce when less
                // room is available.
                attachmentImage.HeightRequest = 500.0;
                attachmentImage.WidthRequest = 500.0;
                attachmentStack.Children.Add (attachmentImage);
                cardStack.Children.Add (attachmentStack);

                // The tree is closed from the inside out, and the grid becomes the cell's root
                // view.
                borderStack.Children.Add (cardStack);
                grid.Children.Add (borderStack);
                viewCell.View = grid;
                return viewCell;
            }
        }
	}
}

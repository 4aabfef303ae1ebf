/*
 * Builds in code the ViewCell used for each grievance item. Its labels bind to the item's gid,
 * date, grievanceType, grievanceDetails, authname, status and statusColor, and an image binds to
 * attachment and visibility. Colours and styles come from dynamic resources, so they follow
 * resource changes at runtime. The root field must be assigned before LoadDataTemplate runs,
 * because the attachment button's Clicked event is wired to a handler on that page. Two views are
 * registered by name in a scope attached to the returned cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LormeLin.Pages
{
    public partial class ListOfGrievance : ContentPage
    {
        private sealed partial class GrievanceItemTemplate
        {
            /// <summary>
            /// Owning page. If it is still null when LoadDataTemplate runs, subscribing the
            /// button's Clicked event throws a NullReferenceException.
            /// </summary>
            internal ListOfGrievance root;

            /// <summary>
            /// Returns the cell typed as object, so the method can serve as a template factory.
            /// Each call builds a fresh view tree, so no view is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var gidLabel = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Binding paths are plain strings resolved against the item at runtime. A
                // misspelled or missing property leaves the text empty instead of raising an
                // error.
                gidLabel.SetBinding(Label.TextProperty, "gid");
                gidLabel.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
                gidLabel.SetDynamicResource(Label.TextColorProperty, "labelColor");

                // In the horizontal header row, StartAndExpand keeps the gid on the left and
                // EndAndExpand pushes the date to the right edge.
                var lblReceiptDate = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                lblReceiptDate.SetBinding(Label.TextProperty, "date");
                lblReceiptDate.SetDynamicResource(Label.TextColorProperty, "labelColor");
                lblReceiptDate.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");

                var lblGrievanceType = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The type and details labels use backgroundStyle and the btnColorRegister colour,
                // unlike the header and footer rows, which use listviewlabel and labelColor.
                lblGrievanceType.SetDynamicResource(VisualElement.StyleProperty, "backgroundStyle");
                lblGrievanceType.SetBinding(Label.TextProperty, "grievanceType");
                lblGrievanceType.SetDynamicResource(Label.TextColorProperty, "btnColorRegister");

                var lblMessageDetails = new Label
                {
                    FontSize = 17,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                lblMessageDetails.SetDynamicResource(VisualElement.StyleProperty, "backgroundStyle");
                lblMessageDetails.SetBinding(Label.TextProperty, "grievanceDetails");
                lblMessageDetails.SetDynamicResource(Label.TextColorProperty, "btnColorRegister");

                var authName = new Label
                {
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                authName.SetBinding(Label.TextProperty, "authname");
                authName.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
                authName.SetDynamicResource(Label.TextColorProperty, "labelColor");

                // Sits opposite the author name in the footer row.
                var lbl_status = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                lbl_status.SetBinding(Label.TextProperty, "status");
                lbl_status.SetDynamicResource(VisualElement.StyleProperty, "listviewlabel");
                // Text colour comes from the item's statusColor property rather than a resource,
                // so each item sets its own status colour.
                lbl_status.SetBinding(Label.TextColorProperty, "statusColor");

                // Requests a 500 by 500 area. When the bound visibility is false, the image takes
                // no space in its StackLayout.
                var attachmentImage = new Image
                {
                    HeightRequest = 500,
                    WidthRequest = 500
                };
                attachmentImage.SetBinding(Image.SourceProperty, "attachment");
                attachmentImage.SetBinding(VisualElement.IsVisibleProperty, "visibility");

                // Opens the grievance's attachment: OnViewAttachment reads the raw id from
                // CommandParameter. The "No Grievance Found" row has no btnID and shows no button.
                var btnAttachment = new Button
                {
                    Text = "VIEW ATTACHMENT",
                    HorizontalOptions = LayoutOptions.Start
                };
                btnAttachment.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
                btnAttachment.SetBinding(Button.CommandParameterProperty, "btnID");
                // One subscription is added for every cell this method builds.
                btnAttachment.Clicked += root.OnViewAttachment;
                // TargetNullValue turns a null btnID into "", so both null and empty ids match
                // Value "" and hide the button. For example, a null btnID yields "", the trigger
                // fires and IsVisible becomes false, while btnID "42" leaves the button visible.
                var noId = new DataTrigger(typeof(Button)) { Binding = new Binding("btnID") { TargetNullValue = "" }, Value = "" };
                noId.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                btnAttachment.Triggers.Add(noId);

                // The outer stack's colour comes from listBorderColor. The inner stack is opaque
                // white with a 5-unit margin, so the outer colour shows as a 5-unit frame around a
                // white card.
                var border = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                        {
                            // The arguments are red, green, blue and alpha, each from 0 to 1, so
                            // this is opaque white.
                            BackgroundColor = new Color(1, 1, 1, 1),
                            Margin = new Thickness(5, 5, 5, 5),
                            Children =
                            {
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        gidLabel,
                                        lblReceiptDate
                                    }
                                },
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Children =
                                    {
                                        lblGrievanceType
                                    }
                                },
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Children =
                                    {
                                        lblMessageDetails
                                    }
                                },
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Orientation = StackOrientation.Horizontal,
                                    Children =
                                    {
                                        authName,
                                        lbl_status
                                    }
                                },
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Children = { btnAttachment }
                                },
                                new StackLayout
                                {
                                    Margin = new Thickness(5, 5, 5, 5),
                                    Children =
                                    {
                                        attachmentImage
                                    }
                                }
                            }
                        }
                    }
                };
                // Applied after construction so the frame colour tracks the listBorderColor
                // resource.
                border.SetDynamicResource(VisualElement.BackgroundColorProperty, "listBorderColor");

                // The single star row and single star column let the bordered card fill the whole
                // cell, inset by 2 units of padding on every side.
                var grid = new Grid
                {
                    Padding = new Thickness(2, 2, 2, 2),
                    Children =
                    {
                        border
                    }
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });

                var viewCell = new ViewCell
                {
                    View = grid
                };
                // The scope is attached to the cell, so FindByName on the cell can look up
                // lbl_status and attachmentImage. Nothing else in the tree is registered.
                INameScope namescope = new NameScope();
                NameScope.SetNameScope(viewCell, namescope);
                namescope.RegisterName("lbl_status", lbl_status);
                // StyleId is given the registered name only when it has not been set already.
                if (lbl_status.StyleId == null)
                    lbl_status.StyleId = "lbl_status";
                namescope.RegisterName("attachmentImage", attachmentImage);
                if (attachmentImage.StyleId == null)
                    attachmentImage.StyleId = "attachmentImage";
                // The caller receives a fully built cell, with bindings that resolve once the cell
                // gets its item as BindingContext.
                return viewCell;
            }
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LormeLin.Modules.GRIEVANCEDG
{
	public partial class ListGrievanceDG : ContentPage
	{
        private sealed partial class da
        {
            /// <summary>
            /// Builds one list row as a ViewCell; returns object so it can serve as a DataTemplate
            /// factory. Bindings resolve against each row's BindingContext: gid, date,
            /// grievanceType, grievanceDetails, authname, status, statusColor, attachment,
            /// visibility.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ColumnDefinition col0 = new ColumnDefinition();
                RowDefinition row0 = new RowDefinition();
                Label grievanceIdlblgd = new Label();
                Label dateholblgd = new Label();
                StackLayout mainhstackvsDG = new StackLayout();
                Label grievanceTypelblbb = new Label();
                StackLayout grievanceTypevbbb = new StackLayout();
                Label grievanceDetailslblgd = new Label();
                StackLayout grievanceDetailsvbgd = new StackLayout();
                Label authnamelblbb = new Label();
                Label statuslblbb = new Label();
                StackLayout mainhstackvsbb = new StackLayout();
                StackLayout innervstackvsbb = new StackLayout();
                Image attachmentvsimage = new Image();
                StackLayout imageholderStackLayoutsvimage = new StackLayout();
                StackLayout mainvstackvsvb = new StackLayout();
                StackLayout rootstacklayoutsv = new StackLayout();
                Grid maingridlayoutsv = new Grid();
                ViewCell datarowtemplateviewcelldg = new ViewCell();
                NameScope scope = new NameScope();
                // Each cell gets its own name scope so lbl_status and aaaa resolve within this row
                // only; without it, repeated rows would register the same names in one scope.
                NameScope.SetNameScope(datarowtemplateviewcelldg, scope);
                ((INameScope)scope).RegisterName("lbl_status", statuslblbb);
                // StyleId is filled with the registered name only when nothing else has set it,
                // keeping any earlier value.
                if (statuslblbb.StyleId == null) {
                    statuslblbb.StyleId = "lbl_status";
                }
                ((INameScope)scope).RegisterName("aaaa", attachmentvsimage);
                if (attachmentvsimage.StyleId == null) {
                    attachmentvsimage.StyleId = "aaaa";
                }
                maingridlayoutsv.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness(2, 2, 2, 2));
                // A single star column and star row let the one child fill the whole cell.
                col0.SetValue (ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                maingridlayoutsv.ColumnDefinitions.Add (col0);
                row0.SetValue (RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                maingridlayoutsv.RowDefinitions.Add (row0);
                // The outer stack's background comes from the listBorderColor resource; with the
                // white inner stack inset by a 5 margin, that colour shows as a 5-unit frame
                // around each row.
                rootstacklayoutsv.SetDynamicResource (VisualElement.BackgroundColorProperty, "listBorderColor");
                // Colour components run 0 to 1, so (1, 1, 1, 1) is opaque white.
                mainvstackvsvb.SetValue (VisualElement.BackgroundColorProperty, new Color(1, 1, 1, 1));
                mainvstackvsvb.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                mainhstackvsDG.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                mainhstackvsDG.SetValue (StackLayout.OrientationProperty, StackOrientation.Horizontal);
                grievanceIdlblgd.SetBinding (Label.TextProperty, "gid");
                // Dynamic resources follow later changes to the resource dictionary; the FontSize
                // set after the style applies as a local value and wins over the style's.
                grievanceIdlblgd.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                grievanceIdlblgd.SetDynamicResource (Label.TextColorProperty, "labelColor");
                grievanceIdlblgd.FontSize = 15;
                // StartAndExpand on the id and EndAndExpand on the date split the horizontal row
                // so the id sits left and the date right; the same pairing is used for author and
                // status.
                grievanceIdlblgd.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                mainhstackvsDG.Children.Add (grievanceIdlblgd);
                dateholblgd.SetBinding (Label.TextProperty, "date");
                dateholblgd.SetDynamicResource (Label.TextColorProperty, "labelColor");
                dateholblgd.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                dateholblgd.FontSize = 15;
                dateholblgd.SetValue (View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                mainhstackvsDG.Children.Add (dateholblgd);
                mainvstackvsvb.Children.Add (mainhstackvsDG);
                grievanceTypevbbb.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                grievanceTypelblbb.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                grievanceTypelblbb.SetBinding (Label.TextProperty, "grievanceType");
                grievanceTypelblbb.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                grievanceTypelblbb.SetValue (Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                // Word wrap lets long types and details grow the row's height instead of
                // truncating.
                grievanceTypelblbb.SetValue (Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                grievanceTypevbbb.Children.Add (grievanceTypelblbb);
                mainvstackvsvb.Children.Add (grievanceTypevbbb);
                grievanceDetailsvbgd.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                grievanceDetailslblgd.SetDynamicResource (VisualElement.StyleProperty, "backgroundStyle");
                grievanceDetailslblgd.SetBinding (Label.TextProperty, "grievanceDetails");
                grievanceDetailslblgd.FontSize = 17;
                grievanceDetailslblgd.SetDynamicResource (Label.TextColorProperty, "btnColorRegister");
                grievanceDetailslblgd.SetValue (Label.LineBreakModeProperty, LineBreakMode.WordWrap);
                grievanceDetailsvbgd.Children.Add (grievanceDetailslblgd);
                mainvstackvsvb.Children.Add (grievanceDetailsvbgd);
                mainhstackvsbb.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                mainhstackvsbb.SetValue (StackLayout.OrientationProperty, StackOrientation.Horizontal);
                authnamelblbb.SetBinding (Label.TextProperty, "authname");
                authnamelblbb.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                authnamelblbb.SetDynamicResource (Label.TextColorProperty, "labelColor");
                authnamelblbb.FontSize = 15;
                authnamelblbb.SetValue (Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                authnamelblbb.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                mainhstackvsbb.Children.Add (authnamelblbb);
                statuslblbb.SetBinding (Label.TextProperty, "status");
                statuslblbb.SetDynamicResource (VisualElement.StyleProperty, "listviewlabel");
                // Text colour is bound per row instead of taken from a resource, so each item's
                // statusColor value picks the status colour; a missing or unconvertible value
                // leaves the default colour.
                statuslblbb.SetBinding (Label.TextColorProperty, "statusColor");
                statuslblbb.SetValue (View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
                mainhstackvsbb.Children.Add (statuslblbb);
                mainvstackvsvb.Children.Add (mainhstackvsbb);
                // This stack has no children and only adds a 5-unit margin of spacing between the
                // author line and the image.
                innervstackvsbb.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                mainvstackvsvb.Children.Add (innervstackvsbb);
                imageholderStackLayoutsvimage.SetValue (View.MarginProperty, new Thickness(5, 5, 5, 5));
                attachmentvsimage.SetBinding (Image.SourceProperty, "attachment");
                // The image shows only when the row's visibility value is true, so rows without an
                // attachment do not reserve the 500 by 500 space set below.
                attachmentvsimage.SetBinding (VisualElement.IsVisibleProperty, "visibility");
                // HeightRequest and WidthRequest are doubles; passing 500 as an int through
                // SetValue would not match the property's type, hence 500.0.
                attachmentvsimage.SetValue (VisualElement.HeightRequestProperty, 500.0);
                attachmentvsimage.SetValue (VisualElement.WidthRequestProperty, 500.0);
                imageholderStackLayoutsvimage.Children.Add (attachmentvsimage);
                mainvstackvsvb.Children.Add (imageholderStackLayoutsvimage);
                rootstacklayoutsv.Children.Add (mainvstackvsvb);
                maingridlayoutsv.Children.Add (rootstacklayoutsv);
                datarowtemplateviewcelldg.View = maingridlayoutsv;
                return datarowtemplateviewcelldg;
            }
        }
    }
}

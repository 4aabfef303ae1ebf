/*
 * Builds the dashboard page in code with two 5×2 grids of tappable image tiles, GridAR and
 * GridNormal, which are stacked above an FAQ label inside a scroll view. The two grids differ only
 * at row 2, column 1, where one has the AR-cadre tile and the other has the record branch tile. A
 * dimmed overlay with a spinner and a "Loading..." label sits above the scroll view in an
 * AbsoluteLayout and starts hidden.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    public partial class MainCustomDashboard : ContentPage
    {
        private StackLayout stackMain;
        private StackLayout stackChoice;
        private Grid GridAR;
        private StackLayout stackGridC7;
        private StackLayout stackGridC1;
        private StackLayout stackGridC2;
        private StackLayout stackGridC3;
        private StackLayout stackGridC4;
        private StackLayout stackGridC9;
        private StackLayout stackGridC6;
        private StackLayout stackGrid21;
        private StackLayout stackGridC8;
        private StackLayout stackGridC10;
        private Grid GridNormal;
        private StackLayout stackGrid7;
        private StackLayout stackGrid1;
        private StackLayout stackGrid2;
        private StackLayout stackGrid3;
        private StackLayout stackGrid4;
        private StackLayout stackGrid5;
        private StackLayout stackGrid6;
        private StackLayout stackGrid20;
        private StackLayout stackGrid8;
        private StackLayout stackGrid10;
        /// <summary>
        /// Both overlay layers start hidden and are sized to the whole page. The root adds them
        /// after the scroll view, so they draw on top when their IsVisible is set to true.
        /// </summary>
        private StackLayout ForProgressBackground;
        private StackLayout ForProgress;
        private ActivityIndicator ToProgressBar;
        private Label lblLoad;

        /// <summary>
        /// Tile positions fill rows 0–4 and columns 0–1, and only the DG grievance tile uses
        /// crimson text.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "DASHBOARD";

            GridAR = CreateGrid();
            GridAR.Children.Add(stackGridC7 = CreateTile(0, 0, "infoD.jpg", "INFO/NOTICE DISSEMINATOR", Color.Navy, onInfo));
            GridAR.Children.Add(stackGridC1 = CreateTile(0, 1, "argis.jpg", "ARGIS", Color.Navy, onARGIS));
            GridAR.Children.Add(stackGridC2 = CreateTile(1, 0, "syvolin.jpg", "SYVOLIN", Color.Navy, onSYVOLIN));
            GridAR.Children.Add(stackGridC3 = CreateTile(1, 1, "cpbo.jpg", "CPBO", Color.Navy, onCPBO));
            GridAR.Children.Add(stackGridC4 = CreateTile(2, 0, "upao.jpg", "UPAO", Color.Navy, onUPAO));
            GridAR.Children.Add(stackGridC9 = CreateTile(2, 1, "arCadre.jpg", "AR-CADRE OFFICER", Color.Navy, onARCADRE));
            GridAR.Children.Add(stackGridC6 = CreateTile(3, 0, "grievance.jpg", "NORMAL GRIEVANCE", Color.Navy, onComplaints));
            GridAR.Children.Add(stackGrid21 = CreateTile(3, 1, "grievance.jpg", "VIGILANCE GRIEVANCE", Color.Navy, onVigilance));
            GridAR.Children.Add(stackGridC8 = CreateTile(4, 0, "grievance.jpg", "DG GRIEVANCE", Color.Crimson, onDG));
            GridAR.Children.Add(stackGridC10 = CreateTile(4, 1, "changePassword.jpg", "CHANGE PASSWORD", Color.Navy, onChangePassword));

            GridNormal = CreateGrid();
            GridNormal.Children.Add(stackGrid7 = CreateTile(0, 0, "infoD.jpg", "INFO/NOTICE DISSEMINATOR", Color.Navy, onInfo));
            GridNormal.Children.Add(stackGrid1 = CreateTile(0, 1, "argis.jpg", "ARGIS", Color.Navy, onARGIS));
            GridNormal.Children.Add(stackGrid2 = CreateTile(1, 0, "syvolin.jpg", "SYVOLIN", Color.Navy, onSYVOLIN));
            GridNormal.Children.Add(stackGrid3 = CreateTile(1, 1, "cpbo.jpg", "CPBO", Color.Navy, onCPBO));
            GridNormal.Children.Add(stackGrid4 = CreateTile(2, 0, "upao.jpg", "UPAO", Color.Navy, onUPAO));
            GridNormal.Children.Add(stackGrid5 = CreateTile(2, 1, "records.jpg", "RECORD BRANCH", Color.Navy, onRECORDS));
            GridNormal.Children.Add(stackGrid6 = CreateTile(3, 0, "grievance.jpg", "NORMAL GRIEVANCE", Color.Navy, onComplaints));
            GridNormal.Children.Add(stackGrid20 = CreateTile(3, 1, "grievance.jpg", "VIGILANCE GRIEVANCE", Color.Navy, onVigilance));
            GridNormal.Children.Add(stackGrid8 = CreateTile(4, 0, "grievance.jpg", "DG GRIEVANCE", Color.Crimson, onDG));
            GridNormal.Children.Add(stackGrid10 = CreateTile(4, 1, "changePassword.jpg", "CHANGE PASSWORD", Color.Navy, onChangePassword));

            var faqLabel = new Label
            {
                Text = "FAQs",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Navy,
                Margin = new Thickness(0, 20, 0, 0)
            };
            var faqTap = new TapGestureRecognizer();
            faqTap.Tapped += onFAQ;
            faqLabel.GestureRecognizers.Add(faqTap);

            stackChoice = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10),
                Children = { GridAR, GridNormal, faqLabel }
            };

            stackMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#F7FDFF"),
                Children = { stackChoice }
            };

            var scroll = new ScrollView { Content = stackMain };
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));

            ForProgressBackground = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(ForProgressBackground, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgressBackground, new Rectangle(0, 0, 1, 1));

            ToProgressBar = new ActivityIndicator
            {
                Color = Color.FromHex("#00B8F8"),
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(40, 0, 10, 0)
            };

            lblLoad = new Label
            {
                Text = "Loading...",
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 40, 0)
            };

            var progressFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 10,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10),
                    Children = { ToProgressBar, lblLoad }
                }
            };
            AbsoluteLayout.SetLayoutFlags(progressFrame, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(progressFrame, new Rectangle(0, 0, 1, 1));

            ForProgress = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { progressFrame }
            };
            AbsoluteLayout.SetLayoutFlags(ForProgress, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgress, new Rectangle(0, 0, 1, 1));

            var root = new AbsoluteLayout();
            root.Children.Add(scroll);
            root.Children.Add(ForProgressBackground);
            root.Children.Add(ForProgress);
            Content = root;
        }

        /// <summary>
        /// Star sizing gives each of the five rows and two columns an equal share of the grid.
        /// </summary>
        private static Grid CreateGrid()
        {
            var grid = new Grid();
            for (int row = 0; row < 5; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            for (int column = 0; column < 2; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }
            return grid;
        }

        /// <summary>
        /// The tap recognizer is on the frame, so a tap anywhere on the image, divider or caption
        /// calls onTapped.
        /// </summary>
        private static StackLayout CreateTile(int row, int column, string image, string text, Color textColor, EventHandler onTapped)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += onTapped;

            var frame = new Frame
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        new Image { HeightRequest = 100, WidthRequest = 100, Source = image },
                        new Label { BackgroundColor = Color.Black, HeightRequest = 2 },
                        new Label
                        {
                            HeightRequest = 35,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            TextColor = textColor,
                            Text = text,
                            HorizontalTextAlignment = TextAlignment.Center
                        }
                    }
                }
            };
            frame.GestureRecognizers.Add(tap);

            // The grid's direct child is this outer StackLayout, so row and column are set on it
            // and not on the frame.
            var tile = new StackLayout { Children = { frame } };
            Grid.SetRow(tile, row);
            Grid.SetColumn(tile, column);
            return tile;
        }
    }
}

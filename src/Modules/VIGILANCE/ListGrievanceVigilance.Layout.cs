/*
 * Builds a Xamarin.Forms page that lists a user's grievances from a web API in windows of ten rows
 * and can show one grievance's progress as a column of status steps. The constructor makes sure
 * translation data is present. InitializeComponent then creates the styles, the two list panels
 * and a dimmed loading overlay, all stacked in an AbsoluteLayout. ProcessGrievanceList and
 * ProcessGrievanceDetailStatusList each fetch JSON through ProcessController.GetAsync, set display
 * flags on the returned models, install a cell template, assign ItemsSource and switch which panel
 * is visible. The converters at the end turn model fields such as erefno, iresolved and imagepath
 * into texts, colours and visibility strings for those templates.
 */
namespace LormeLin.Modules.VIGILANCE
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using LormeLin;
    using LormeLin.Modules.COMMON;
    using LormeLin.Modules.COMMON.Model;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using LormeLin.Modules.VIGILANCE.Model;
    using Plugin.Share.Abstractions;
    using Plugin.Share;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using Xamarin.Essentials;
    public partial class ListGrievanceVigilance : ContentPage
    {
        /// <summary>
        /// Refresh flag given to the constructor and kept on the page; ProcessGrievanceList works
        /// from its own argument of the same name.
        /// </summary>
        int irefresh;
        /// <summary>
        /// First row of the window sent as prmStart. It starts at 1 and each Load More tap adds
        /// ten: 1, then 11, then 21.
        /// </summary>
        int start = 1;
        /// <summary>
        /// Last row of the window sent as prmEnd. It moves together with start, so it stays start +
        /// 9: 10, then 20, then 30.
        /// </summary>
        int end = 10;
        /// <summary>
        /// Set by each non-empty list fetch; it decides whether a Load More button is shown and
        /// kept under the list.
        /// </summary>
        bool needToLoadMore;
        /// <summary>
        /// Counts the cells built by the progress template since ProcessGrievanceDetailStatusList
        /// last set it to 0; the template picks each cell's layout from this count.
        /// </summary>
        int iteratenumber;

        /// <summary>
        /// Root content stack holding the list panel and the progress panel; it fills the whole
        /// AbsoluteLayout.
        /// </summary>
        StackLayout stackMain;
        /// <summary>
        /// Grievance list panel; it is shown and hidden opposite to panlistProgress.
        /// </summary>
        StackLayout panList;
        /// <summary>
        /// Horizontal bar holding the Add New and Refresh buttons.
        /// </summary>
        StackLayout panListViewInner11;
        Button btnaddnewgrievance;
        Button btnrefresh;
        /// <summary>
        /// Holds the header label and listGrievances; a Load More button may be added as its third
        /// child.
        /// </summary>
        StackLayout panListViewInner;
        ListView listGrievances;
        /// <summary>
        /// Progress panel, shown in place of panList by ProcessGrievanceDetailStatusList and hidden
        /// again by OnPrevPage.
        /// </summary>
        StackLayout panlistProgress;
        Label lblprogressheader;
        ListView listProgress;
        /// <summary>
        /// Semi-transparent black layer over the whole page; it starts hidden and is toggled
        /// together with ForProgress.
        /// </summary>
        StackLayout ForProgressBackground;
        /// <summary>
        /// Holds the centred frame with the spinner and the Loading... label; it starts hidden.
        /// </summary>
        StackLayout ForProgress;
        ActivityIndicator ToProgressBar;
        Label lblLoad;

        /// <summary>
        /// refresh defaults to 0. The translation data is requested before InitializeComponent
        /// builds any view. ProcessGetTransData is only called while Services.LanguageData is
        /// empty, so a page created after the data has arrived skips the call.
        /// </summary>
        public ListGrievanceVigilance(int irefresh = 0)
        {
            this.Title = "Grievance List";
            this.irefresh = irefresh;
            if (COMMON.Services.Services.LanguageData.Count == 0)
            {
                COMMON.Services.Services.ProcessGetTransData();
            }
            InitializeComponent();

        }

        /// <summary>
        /// Builds the whole view tree in code. The colour dictionary is filled first because the
        /// styles below read entries such as Resources["backgroundColor"] and
        /// Resources["btnColorLogin"] by key, and reading a missing key throws. The header and
        /// listviewlabel styles inherit labelStyle through BasedOn. The page content is an
        /// AbsoluteLayout whose children all take the proportional bounds (0,0,1,1). They are added
        /// as stackMain, ForProgressBackground, ForProgress, so the dim layer and the loading frame
        /// draw over the lists when shown. Each named view is then registered in a NameScope set on
        /// the page.
        /// </summary>
        void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "backgroundColor", Color.FromHex("#F7FDFF") },
                { "labelColor", Color.FromHex("#4472C4") },
                { "textboxBGColor", Color.FromHex("#FFFFFF") },
                { "textboxColor", Color.FromHex("#074977") },
                { "btnColorLogin", Color.FromHex("#C00000") },
                { "btnColorRegister", Color.FromHex("#0070C0") },
                { "colorWhite", Color.FromHex("#FFFFFF") },
                { "listBorderColor", Color.FromHex("#C9ECF7") },
                { "mainHeaderColor", Color.FromHex("#00B0F0") },
                { "linkColor", Color.FromHex("#0070C0") },
                { "orangeLight", Color.FromHex("#F76D45") },
                { "orangePrimary", Color.FromHex("#FF5722") },
                { "orangeDark", Color.FromHex("#E64A19") },
                { "pinkLight", Color.FromHex("#EA3874") },
                { "pinkPrimary", Color.FromHex("#E91E63") },
                { "pinkDark", Color.FromHex("#9C0A3C") },
                { "asphaltLight", Color.FromHex("#6D8491") },
                { "asphaltPrimary", Color.FromHex("#5C7D90") },
                { "asphaltDark", Color.FromHex("#233743") },
                { "blueLight", Color.FromHex("#71E5FF") },
                { "bluePrimary", Color.FromHex("#4FCAE6") },
                { "blueDark", Color.FromHex("#258499") },
                { "indigoLight", Color.FromHex("#5362B6") },
                { "indigoPrimary", Color.FromHex("#3F51B5") },
                { "indigoDark", Color.FromHex("#172468") },
                { "tealLight", Color.FromHex("#7AD5C9") },
                { "tealPrimary", Color.FromHex("#6AB9AF") },
                { "tealDark", Color.FromHex("#457972") },
                { "purpleLight", Color.FromHex("#A38FCE") },
                { "purplePrimary", Color.FromHex("#9378CD") },
                { "purpleDark", Color.FromHex("#533D80") },
                { "greenLight", Color.FromHex("#9FE168") },
                { "greenPrimary", Color.FromHex("#91E04F") },
                { "greenDark", Color.FromHex("#579325") },
                { "redLight", Color.FromHex("#FF866D") },
                { "redPrimary", Color.FromHex("#F56D50") },
                { "redDark", Color.FromHex("#A83D26") },
                { "yellowLight", Color.FromHex("#FFE45C") },
                { "yellowPrimary", Color.FromHex("#F5D740") },
                { "yellowDark", Color.FromHex("#D1B941") },
                { "grayUltraLight", Color.FromHex("#FFFFFF") },
                { "grayLight", Color.FromHex("#F2F2F2") },
                { "grayPrimary", Color.FromHex("#B9B9B9") },
                { "grayDark", Color.FromHex("#959595") },
                { "grayMedium", Color.FromHex("#B9B9B9") }
            };

            double buttonMediumFont = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            double labelMediumFont = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            Resources.Add("backgroundStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["backgroundColor"] }
                }
            });
            Resources.Add("gDetails", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.Red },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = Button.FontSizeProperty, Value = buttonMediumFont },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["btnColorLogin"] }
                }
            });
            Resources.Add("btnLoginStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = Button.FontSizeProperty, Value = buttonMediumFont },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["btnColorLogin"] }
                }
            });
            Resources.Add("buttonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = Button.FontSizeProperty, Value = buttonMediumFont },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["btnColorRegister"] }
                }
            });
            Resources.Add("linkStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.TextColorProperty, Value = Resources["redLight"] },
                    new Setter { Property = Button.BorderRadiusProperty, Value = 4 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = Button.FontSizeProperty, Value = buttonMediumFont },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });
            Style labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = Resources["labelColor"] },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnPlatform<double> { iOS = 20d, Android = 25d } },
                    new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" }
                }
            };
            Resources.Add("labelStyle", labelStyle);
            Resources.Add("header", new Style(typeof(Label))
            {
                BasedOn = labelStyle,
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" },
                    new Setter { Property = Label.TextColorProperty, Value = Resources["mainHeaderColor"] }
                }
            });
            Resources.Add("listviewlabel", new Style(typeof(Label))
            {
                BasedOn = labelStyle,
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" },
                    new Setter { Property = Label.FontSizeProperty, Value = labelMediumFont }
                }
            });

            btnaddnewgrievance = new Button
            {
                Style = (Style)Resources["buttonStyle"],
                Text = "Add New",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnaddnewgrievance.Clicked += OnShowAddNewGrievance;

            btnrefresh = new Button
            {
                Style = (Style)Resources["buttonStyle"],
                Text = "Refresh",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnrefresh.Clicked += OnListRefresh;

            panListViewInner11 = new StackLayout
            {
                Padding = 2,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { btnaddnewgrievance, btnrefresh }
            };

            listGrievances = new ListView { HasUnevenRows = true };
            listGrievances.ItemTapped += OnListItemClicked;
            listGrievances.ItemTemplate = new DataTemplate(new GrievanceItemTemplate().LoadDataTemplate);

            panListViewInner = new StackLayout
            {
                Padding = 2,
                Children =
                {
                    new Label { Text = "List of Grievances", Style = (Style)Resources["header"], HorizontalOptions = LayoutOptions.Center, FontSize = 20 },
                    listGrievances
                }
            };

            panList = new StackLayout
            {
                Padding = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { panListViewInner11, panListViewInner }
            };

            lblprogressheader = new Label { Text = "Grievance Progress", Style = (Style)Resources["header"], HorizontalOptions = LayoutOptions.Center, FontSize = 20 };
            listProgress = new ListView { HasUnevenRows = true, BackgroundColor = (Color)Resources["backgroundColor"] };
            listProgress.ItemTemplate = CreateProgressItemTemplate();

            panlistProgress = new StackLayout
            {
                Padding = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { lblprogressheader, listProgress }
            };

            stackMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Resources["backgroundStyle"],
                Children = { panList, panlistProgress }
            };
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1, 1));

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
                FontSize = labelMediumFont,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 40, 0)
            };

            Frame loadingFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 10,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = 10,
                    Children = { ToProgressBar, lblLoad }
                }
            };
            AbsoluteLayout.SetLayoutFlags(loadingFrame, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(loadingFrame, new Rectangle(0, 0, 1, 1));

            ForProgress = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { loadingFrame }
            };
            AbsoluteLayout.SetLayoutFlags(ForProgress, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgress, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout pageLayout = new AbsoluteLayout();
            pageLayout.Children.Add(stackMain);
            pageLayout.Children.Add(ForProgressBackground);
            pageLayout.Children.Add(ForProgress);
            Content = pageLayout;

            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("stackMain", stackMain);
            nameScope.RegisterName("panList", panList);
            nameScope.RegisterName("panListViewInner11", panListViewInner11);
            nameScope.RegisterName("btnaddnewgrievance", btnaddnewgrievance);
            nameScope.RegisterName("btnrefresh", btnrefresh);
            nameScope.RegisterName("panListViewInner", panListViewInner);
            nameScope.RegisterName("listGrievances", listGrievances);
            nameScope.RegisterName("panlistProgress", panlistProgress);
            nameScope.RegisterName("lblprogressheader", lblprogressheader);
            nameScope.RegisterName("listProgress", listProgress);
            nameScope.RegisterName("ForProgressBackground", ForProgressBackground);
            nameScope.RegisterName("ForProgress", ForProgress);
            nameScope.RegisterName("ToProgressBar", ToProgressBar);
            nameScope.RegisterName("lblLoad", lblLoad);
        }
        /// <summary>
        /// Fetches the current window of grievances and shows it in listGrievances. When the
        /// response is null or empty, the template, the items and any Load More button stay as they
        /// were. In every case the list panel is then shown, the progress panel and overlay are
        /// hidden, and Loading is awaited.
        /// </summary>
        public async Task ProcessGrievanceList(int irefresh)
        {
            // The query for the GrievanceList endpoint takes language and user from
            // ConfigCommonModel and the row window from start and end.
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("prmLanguage", ConfigCommonModel.language);
            parameters.Add("prmUserid", ConfigCommonModel.UserId);
            parameters.Add("prmStart", start.ToString());
            parameters.Add("prmEnd", end.ToString());
            parameters.Add("prmSetProgressActionStatus", "0");
            // Only an argument of exactly 1 sends "1"; 0, 2 or any other value sends "0".
            parameters.Add("prmRefreshstatus", irefresh == 1 ? "1" : "0");
            // GetAsync deserialises the response into GrievanceList models; the result is checked
            // for null before any use.
            List<GrievanceList> grievanceList = await ProcessController.GetAsync<List<GrievanceList>>(COMMON.Services.Services.WebApiUrl+"Vigilance/GrievanceList", parameters);

            if (grievanceList != null && grievanceList.Count > 0)
            {
                // recordcount on the first row is compared with the number of rows in this
                // response. Example: recordcount 25 with 10 rows returned gives true, so Load More
                // appears; recordcount 8 with 8 rows gives false.
                needToLoadMore = grievanceList[0].recordcount > grievanceList.Count;
                // Replaces the GrievanceItemTemplate installed by InitializeComponent, and is
                // built anew on every non-empty fetch. Each cell nests its content in red, blue,
                // green and grey section stacks, and the grid with the heading, the share button,
                // the status and the resolved label ends up in slGrey.
                listGrievances.ItemTemplate = new DataTemplate(() =>
                {
                    Label nameContact = new Label() { BackgroundColor = Color.White };
                    // frameRed sits under nameContact in slRed and holds only the rotated ">"
                    // label, on a #42b3bf background set further down.
                    Frame frameRed = new Frame() { HasShadow = false, Padding = 0, OutlineColor = Color.FromHex("#42b3bf"), CornerRadius = 10 };
                    // A rotation of 90 degrees turns the ">" into a downward chevron.
                    Label labelDetails = new Label() { Text = ">", Margin = 10, HeightRequest = 50, WidthRequest = 50, Rotation = 90, FontSize = 20, FontFamily = "SegoeUI" };

                    StackLayout slFrameContent = new StackLayout { Padding=2,BackgroundColor=Color.White };
                    StackLayout slRedContent = new StackLayout { Padding = 10, BackgroundColor = Color.White };
                    StackLayout slGreenContent = new StackLayout { Padding = 10, BackgroundColor = Color.White };
                    StackLayout slBlueContent = new StackLayout { Padding = 10, BackgroundColor = Color.White };
                    StackLayout slGreyContent = new StackLayout { Padding = 10, BackgroundColor = Color.White };

                    StackLayout slRed = new StackLayout { Children = { nameContact, frameRed }, HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout slGreen = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout slBlue = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

                    StackLayout slGrey = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

                    StackLayout slGreyOuter = new StackLayout { Padding = 2, Children = { slGrey }, HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout slGreyOuterMain = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                    
                    StackLayout slGreenOuter = new StackLayout { Padding = 2, Children = { slGreen }, HorizontalOptions= LayoutOptions.FillAndExpand };
                    StackLayout slGreenOuterMain = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                    
                    StackLayout slBlueOuter = new StackLayout { Padding = 2, Children = { slBlue }, HorizontalOptions= LayoutOptions.FillAndExpand };
                    StackLayout slBlueOuterMain = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                    
                    StackLayout slRedOuter = new StackLayout { Padding = 2, Children = { slRed }, HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout slRedOuterMain = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

                    StackLayout frameMain = new StackLayout { Padding = 2 };
                    // The whole cell hides when the row's ibroadcast is false; the loop below sets
                    // it true for Red and Black rows and for the first row.
                    frameMain.SetBinding(StackLayout.IsVisibleProperty, "ibroadcast");
                    StackLayout slFrameImage_Green = new StackLayout { Orientation = StackOrientation.Horizontal };
                    // The green notice row shows through BoolToViewConverter on ishowimage; the
                    // loop sets ishowimage false for Red and Black rows.
                    slFrameImage_Green.SetBinding(StackLayout.IsVisibleProperty, new Binding("ishowimage", converter: new BoolToViewConverter()));
                    Label labelReadyForCollectionContent_Green = new Label {
                        Text = "Your Passport is ready for collection at counter. "+ System.Environment.NewLine + "Grace period to collect passport is 30 days.",
                        TextColor = Color.Black,
                        BackgroundColor = Color.White ,
                        HorizontalOptions = LayoutOptions.Start,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };
                    var imageBind_Green = new Image();
                    imageBind_Green.SetBinding(Image.SourceProperty, "imagename");
                    // This image starts hidden, and no binding on its IsVisible is set.
                    imageBind_Green.IsVisible = false;
                    imageBind_Green.HorizontalOptions = LayoutOptions.EndAndExpand;
                    imageBind_Green.VerticalOptions = LayoutOptions.Center;
                    imageBind_Green.WidthRequest = 20;
                    Grid gridGreen = new Grid();
                    // Star widths of 750 and 150 split the row five to one between the notice text
                    // and the image.
                    gridGreen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(750, GridUnitType.Star) });
                    gridGreen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150, GridUnitType.Star) });
                    gridGreen.Children.Add(labelReadyForCollectionContent_Green, 0, 0);
                    gridGreen.Children.Add(imageBind_Green, 1, 0);

                    slFrameImage_Green.Children.Add(gridGreen);
                    
                    // Assembly: frameMain holds slFrameContent, which stacks the red, blue, green
                    // and grey sections in that order. Each section wraps its Outer stack, and the
                    // inner stack holds its OuterMain stack.
                    frameMain.Children.Add(slFrameContent);
                    slFrameContent.Children.Add(slRedContent);
                    slFrameContent.Children.Add(slBlueContent);
                    slFrameContent.Children.Add(slGreenContent);
                    slFrameContent.Children.Add(slGreyContent);
                    slRedContent.Children.Add(slRedOuter);
                    // The green notice goes into the red section, below slRedOuter.
                    slRedContent.Children.Add(slFrameImage_Green);
                    slBlueContent.Children.Add(slBlueOuter);
                    slGreenContent.Children.Add(slGreenOuter);
                    slGreyContent.Children.Add(slGreyOuter);
                    slRed.Children.Add(slRedOuterMain);
                    slBlue.Children.Add(slBlueOuterMain);
                    slGreen.Children.Add(slGreenOuterMain);
                    slGrey.Children.Add(slGreyOuterMain);
                    frameRed.Content = new StackLayout { Padding = 4, BackgroundColor = Color.FromHex("#42b3bf"), Children = { labelDetails } };

                    // The style is read from Application.Current.Resources, not from the page's
                    // own dictionary, so the application must define "header"; reading a missing
                    // key throws when the cell is built.
                    Label labelProgressHeader = new Label { Style = (Style)Application.Current.Resources["header"], HorizontalOptions = LayoutOptions.Center, FontSize = 13, Margin = new Thickness(0, 10, 10, 0) };
                    // The row heading shows erefno2.
                    labelProgressHeader.SetBinding(Label.TextProperty, new Binding("erefno2"));

                    // The button text comes from the _SHARE term, with "SHARE" passed as the
                    // default.
                    Button buttonShare = new Button { Text = ConfigCommonModel.GetTerminology("_SHARE", "SHARE"), HorizontalOptions = LayoutOptions.End };
                    // Every row's Share button is wired to the same handler, which does not read
                    // the tapped row.
                    buttonShare.Clicked += new EventHandler(OnShareCallForHelp);
                    buttonShare.HeightRequest = 30;
                    buttonShare.BorderRadius = 4;
                    buttonShare.FontSize = 12;
                    buttonShare.BackgroundColor= Color.FromHex("#42b3bf");
                    buttonShare.TextColor = Color.White;
                    var imageBind = new Image();
                    imageBind.SetBinding(Image.SourceProperty, "imagename");
                    imageBind.IsVisible = false;
                    imageBind.HorizontalOptions = LayoutOptions.EndAndExpand;
                    imageBind.VerticalOptions = LayoutOptions.Center;
                    imageBind.HeightRequest = 15;
                    imageBind.WidthRequest = 20;
                    Grid grid = new Grid();
                    // Two star columns in the ratio 1:30 and five star rows in the ratio
                    // 6:8:2:8:1. Row 0 holds the heading, row 1 the share button, row 2 the
                    // resolved label and row 3 the status with its image; row 4 gets no child.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star)});
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


                    grid.Children.Add(labelProgressHeader, 0, 0);
                    // The heading spans both columns.
                    Grid.SetColumnSpan(labelProgressHeader, 2);
                    grid.Children.Add(new StackLayout { Children = { buttonShare }, Padding=0,Spacing=0, HorizontalOptions = LayoutOptions.CenterAndExpand }, 0, 1);
                    StackLayout stackContent = new StackLayout { Orientation = StackOrientation.Horizontal };
                    Label labelReceiptDate = new Label { Style = (Style)Application.Current.Resources["header"] };
                    // The status text colour is bound to the strfont string of the row.
                    labelReceiptDate.SetBinding(Label.TextColorProperty, "strfont");
                    labelReceiptDate.FontSize = 14;
                    // The status text passes strstatustype through BoolConverter, which casts its
                    // input to bool.
                    labelReceiptDate.SetBinding(Label.TextProperty, new Binding("strstatustype", converter: new BoolConverter()));
                    stackContent.Children.Add(new StackLayout { Children = { labelReceiptDate }, HorizontalOptions = LayoutOptions.CenterAndExpand});
                    // The image shows through BoolToViewConverter on issharevisible; the loop sets
                    // it true only for Black rows, and the first row is cleared again afterwards.
                    imageBind.SetBinding(Image.IsVisibleProperty, new Binding("issharevisible", converter: new BoolToViewConverter()));
                    stackContent.Children.Add(imageBind);
                    grid.Children.Add(new StackLayout { Children = { stackContent }, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 }, 0, 3);
                    Grid.SetColumnSpan(stackContent, 2);
                    Label labelSolutionProvided = new Label { Style = (Style)Application.Current.Resources["header"], HorizontalOptions = LayoutOptions.Center, FontSize = 13, Margin = new Thickness(0, 5, 10, 0) };
                    // All four properties read iresolved through GrievanceResolvedConverter with
                    // different parameters. For a resolved row, LABEL_SYMBOL gives the text
                    // "resolved", LABEL_COLOR gives "Red" and LABEL_BACKGROUND_COLOR gives
                    // "White"; with no parameter the visibility binding gets "Red". An unresolved
                    // row gets an empty string for each.
                    labelSolutionProvided.SetBinding(Label.IsVisibleProperty, new Binding("iresolved", converter: new GrievanceResolvedConverter()));
                    labelSolutionProvided.SetBinding(Label.TextProperty, new Binding("iresolved", converter: new GrievanceResolvedConverter(), converterParameter: COMMON.Constants.LABEL_SYMBOL));
                    labelSolutionProvided.SetBinding(Label.TextColorProperty, new Binding("iresolved", converter: new GrievanceResolvedConverter(), converterParameter: COMMON.Constants.LABEL_COLOR));
                    labelSolutionProvided.SetBinding(Label.BackgroundColorProperty, new Binding("iresolved", converter: new GrievanceResolvedConverter(), converterParameter: COMMON.Constants.LABEL_BACKGROUND_COLOR));

                    // The resolved label goes in row 2 and spans both columns.
                    grid.Children.Add(labelSolutionProvided, 0, 2);
                    Grid.SetColumnSpan(labelSolutionProvided, 2);
                    // The grid is attached to slGrey, the innermost stack of the grey section.
                    slGrey.Children.Add(grid);
                    // Each cell's view is frameMain, so its ibroadcast binding controls the whole
                    // row.
                    return new ViewCell { View = frameMain };
                });
                // Sets the display flags of each row before binding. istatus becomes "0" for
                // resolved rows. Red and Black strfont rows get ibroadcast true, iradio 1 or 2,
                // and a remarks colour of Red when resolved or Black otherwise; only Black rows
                // get issharevisible true. Rows with any other strfont keep the values the
                // response gave them.
                grievanceList.ForEach((ac) =>
                {
                    ac.istatus = ac.iresolved ? "0" : ac.istatus;
                    // string.Equals is case-sensitive here, so a value such as "red" matches
                    // neither branch.
                    if (ac.strfont.Equals("Red"))
                    {
                        ac.iradio = 1;
                        if (ac.iresolved)
                            ac.strremarksclr = "Red";
                        else
                            ac.strremarksclr = "Black";

                        ac.ibroadcast = true;
                        ac.issharevisible = false;
                        ac.ishowimage = false;
                    }
                    if (ac.strfont.Equals("Black"))
                    {
                        ac.iradio = 2;
                        if (ac.iresolved)
                            ac.strremarksclr = "Red";
                        else
                            ac.strremarksclr = "Black";
                        ac.ibroadcast = true;
                        ac.issharevisible = true;
                        ac.ishowimage = false;
                    }

                }      );


                // The first row's flags are set after the loop, so they override it: the row stays
                // visible with its receipt date, remarks, off, share and ready flags false.
                // Example: a Black first row ends with issharevisible false.
                grievanceList[0].ibroadcast = true;
                grievanceList[0].ireceiptdatevisible = false;
                grievanceList[0].iremarksvisible = false;
                grievanceList[0].ioffvisible = false;
                grievanceList[0].issharevisible = false;
                grievanceList[0].iready = false;
                // listGrievances sits in panListViewInner after the header label, so this stack
                // has two children, or three while a Load More button is attached.
                var stack = listGrievances.Parent as StackLayout;

                // The button's visibility follows needToLoadMore, and its text comes from the
                // _load_more term.
                Button loadMore = new Button
                {
                    Text = ConfigCommonModel.GetTerminology("_load_more", "Load More"),
                    IsVisible = needToLoadMore,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 40,
                    CornerRadius = 10,
                    BackgroundColor = Color.FromHex("#008ac0"),
                    TextColor = Color.White
                };
                // A tap moves the window by ten (1–10 becomes 11–20), requests the next window
                // with this call's irefresh argument, and hides this button. The request is
                // started without await, so the handler returns before the rows arrive.
                loadMore.Clicked += (sender, e) =>
                {
                    start = start + 10;
                    end = end + 10;
                    ProcessGrievanceList(irefresh);
                    loadMore.IsVisible = false;
                };
                // A new button is created on every load and added when more rows remain; the button
                // of the previous load at index 2 makes way for it, and is removed once none do.
                if (needToLoadMore && stack.Children.Count == 3)
                    stack.Children.RemoveAt(2);
                // The new button only goes in when the stack is back to two children, which keeps
                // at most one Load More button attached.
                if (needToLoadMore && stack.Children.Count == 2)
                {
                    stack.Children.Add(loadMore);
                }
                else if (!needToLoadMore && stack.Children.Count == 3)
                {
                    stack.Children.RemoveAt(2);
                }
                // ItemsSource is replaced, not appended to, so after Load More the list shows only
                // the rows of the new window.
                listGrievances.ItemsSource = grievanceList;
                // Both parts of the list panel are made visible once rows have arrived.
                panListViewInner11.IsVisible = true;
                panListViewInner.IsVisible = true;
            }

            // These run whether or not rows came back: the list panel is shown, and the progress
            // panel and loading overlay are hidden.
            panList.IsVisible = true;
            panlistProgress.IsVisible = false;
            ForProgress.IsVisible = false;
            ForProgressBackground.IsVisible = false;

            // Loading is awaited last, after the views have been updated.
            await Loading();
        }
        /// <summary>
        /// Fetches the status steps of one grievance, chosen by the three ids, and shows them as a
        /// vertical progress list in place of the grievance list. With a null or empty response no
        /// view changes, and Loading is still awaited.
        /// </summary>
        public async Task ProcessGrievanceDetailStatusList(int emessagestatusid, int ivehiclestatusid, int ieidmarka)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("prmLanguage", ConfigCommonModel.language);
            parameters.Add("prmUserid", ConfigCommonModel.UserId);
            // The three ids are sent as decimal strings under prmemessagestatusid,
            // prmivehiclestatusid and prmieidmarka.
            parameters.Add("prmemessagestatusid", emessagestatusid.ToString());
            parameters.Add("prmivehiclestatusid", ivehiclestatusid.ToString());
            parameters.Add("prmieidmarka", ieidmarka.ToString());
            List<GrievanceDetailStatus> detailStatusList = await ProcessController.GetAsync<List<GrievanceDetailStatus>>(COMMON.Services.Services.WebApiUrl + "Vigilance/GrievanceDetailStatusList", parameters);

            // Stays true only until the first step is handled, so only the first entry gets the
            // "2" icon variant and a coloured iColor.
            bool iPreviousBlock = true;

            if (detailStatusList != null && detailStatusList.Count > 0)
            {


                // The template reads the titles of entries 1 to 6 and the reset below clears ifont
                // on entries 0 to 6; an entry the response lacks leaves its title blank.
                listProgress.ItemTemplate = new DataTemplate(() =>
                {
                    // Each cell builds a marker, a round frame around a square frame, with a
                    // connecting line below it, and a column of step titles beside it.
                    BoxView boxline = new BoxView() { HeightRequest = 2, VerticalOptions = LayoutOptions.FillAndExpand, Color = Color.FromHex("#008ac0") };
                    Frame frameInner = new Frame { HasShadow = false, CornerRadius = 0, HeightRequest = 20, WidthRequest = 20, OutlineColor = Color.FromHex("#008ac0"), Padding = 0 };
                    // The marker colours come from imagepath through ProgressColorConverter:
                    // BACK_COLOR for the inner square, FORE_COLOR for the outer circle and NA for
                    // the inner stack.
                    frameInner.SetBinding(Frame.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));
                    // A CornerRadius of 14 on a 28 by 28 frame makes the outer marker a circle.
                    Frame frameOuter = new Frame() { HeightRequest = 28, WidthRequest = 28, CornerRadius = 14, OutlineColor = Color.FromHex("#008ac0"), HasShadow = false, HorizontalOptions = LayoutOptions.Center, Padding = 4 };
                    frameOuter.SetBinding(Frame.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "FORE_COLOR"));

                    Frame frameOuterOuter = new Frame() { HasShadow = false, Padding = 0, CornerRadius = 0, OutlineColor = Color.White };

                    StackLayout innerStack = new StackLayout() { Padding = 0, BackgroundColor = Color.White };
                    innerStack.SetBinding(StackLayout.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "NA"));

                    frameInner.Content = innerStack;
                    frameOuter.Content = frameInner;
                    frameOuterOuter.Content = frameOuter;
                    // The connector line shows only when erefno is exactly one space.
                    boxline.SetBinding(BoxView.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressLineVisibleConverter()));

                    // The title texts are copied from the list when the cell is built rather than
                    // bound, so every cell shows the same titles taken from entries 1 to 6; entry
                    // 0 provides no title.
                    Label labelTitle1 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(1)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
                    Label labelTitle2 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(2)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
                    Label labelTitle3 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(3)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
                    Label labelTitle4 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(4)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
                    Label labelTitle5 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(5)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
                    Label labelTitle6 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], Text = detailStatusList.ElementAtOrDefault(6)?.edata, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };

                    // Title n hides when erefno equals n-1 as a string ("0" hides labelTitle1, "5"
                    // hides labelTitle6) and shows for any other erefno.
                    labelTitle1.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "0"));
                    labelTitle2.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "1"));
                    labelTitle3.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "2"));
                    labelTitle4.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "3"));
                    labelTitle5.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "4"));
                    labelTitle6.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "5"));

                    Label labelStatusDescription = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], FontSize = 15 };
                    // This label shows erefno itself, coloured by
                    // GrievanceProgressTitleColorConverter.
                    labelStatusDescription.SetBinding(Label.TextProperty, "erefno");
                    labelStatusDescription.SetBinding(Label.TextColorProperty, new Binding("erefno", converter: new GrievanceProgressTitleColorConverter()));


                    StackLayout ImageStackLayout = new StackLayout();
                    ImageStackLayout.Children.Add(frameOuterOuter);
                    ImageStackLayout.Children.Add(boxline);
                    ImageStackLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
                    ImageStackLayout.Spacing = 0;

                    StackLayout labelStackLayout = new StackLayout();
                    labelStackLayout.Children.Add(labelTitle1);
                    labelStackLayout.Children.Add(labelTitle2);
                    labelStackLayout.Children.Add(labelTitle3);
                    labelStackLayout.Children.Add(labelTitle4);
                    labelStackLayout.Children.Add(labelTitle5);
                    labelStackLayout.Children.Add(labelTitle6);
                    labelStackLayout.Children.Add(labelStatusDescription);
                    labelStackLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
                    labelStackLayout.Spacing = 0;

                    StackLayout stackHorizontal = new StackLayout();
                    stackHorizontal.Orientation = StackOrientation.Horizontal;
                    stackHorizontal.Children.Add(ImageStackLayout);
                    stackHorizontal.Children.Add(labelStackLayout);

                    StackLayout frameMain = new StackLayout() { Children = { stackHorizontal } };

                    BoxView boxline1 = new BoxView() { HeightRequest = 2, VerticalOptions = LayoutOptions.FillAndExpand, Color = Color.FromHex("#008ac0") };
                    // This second line shows only when erefno is "1", and it is also set hidden
                    // further down.
                    boxline1.SetBinding(BoxView.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressLine1VisibleConverter()));

                    Frame frameOuter1 = new Frame() { HasShadow = false, HorizontalOptions = LayoutOptions.Center, Padding = 4, Margin = 0 };
                    frameOuter1.SetBinding(Frame.BorderColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "FORE_COLOR"));
                    frameOuter1.SetBinding(Frame.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "FORE_COLOR"));

                    // The corner radius comes from GrievanceProgressFrameRoundingConverter, which
                    // gives 20 for any erefno.
                    frameOuter1.SetBinding(Frame.CornerRadiusProperty, new Binding("erefno", converter: new GrievanceProgressFrameRoundingConverter()));

                    // The numbered badges 1 to 6 all start hidden, and their backgrounds come from
                    // imagepath with BACK_COLOR.
                    Label label1 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "1", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label1.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    Label label2 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "2", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label2.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    Label label3 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "3", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label3.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    Label label4 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "4", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label4.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    Label label5 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "5", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label5.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    Label label6 = new Label { Style = (Style)Application.Current.Resources["header"], HeightRequest = 30, WidthRequest = 30, Text = "6", IsVisible = false, TextColor = Color.White, FontSize = 15, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                    label6.SetBinding(Label.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "BACK_COLOR"));

                    // Badge n is bound to show when erefno equals n-1 as a string; example: erefno
                    // "2" matches badge 3.
                    label1.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "0"));
                    label2.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "1"));
                    label3.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "2"));
                    label4.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "3"));
                    label5.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "4"));
                    label6.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressImageVisibleConverter(), converterParameter: "5"));

                    Label labelStatus = new Label { Style = (Style)Application.Current.Resources["header"] };
                    labelStatus.SetBinding(Label.TextProperty, "erefno");
                    labelStatus.SetBinding(Label.TextColorProperty, new Binding("erefno", converter: new GrievanceProgressTitleColorConverter()));
                    labelStatus.FontSize = 16;

                    StackLayout stackLabel = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { labelStatus }, HorizontalOptions = LayoutOptions.Center, Spacing = 0 };
                    // The status label stack is bound to hide when erefno is "6", and it is also
                    // set hidden further down.
                    stackLabel.SetBinding(StackLayout.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "6"));

                    frameOuter1.Content = new StackLayout { Children = { label1, label2, label3, label4, label5, label6, stackLabel }, HorizontalOptions = LayoutOptions.StartAndExpand, Spacing = 0 };
                    StackLayout ImageStackLayout1 = new StackLayout();
                    ImageStackLayout1.Children.Add(frameOuter1);
                    ImageStackLayout1.Children.Add(boxline1);
                    ImageStackLayout1.HorizontalOptions = LayoutOptions.StartAndExpand;
                    ImageStackLayout1.Spacing = 0;

                    Label label = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Color.FromHex("#008ac0"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };

                    StackLayout labelStackLayout1 = new StackLayout();
                    labelStackLayout1.Children.Add(label);
                    labelStackLayout1.HorizontalOptions = LayoutOptions.StartAndExpand;
                    labelStackLayout1.Spacing = 0;

                    Label labelStatusDescription1 = new Label { Style = (Style)Application.Current.Resources["listviewlabel"], FontSize = 15, HorizontalOptions = LayoutOptions.StartAndExpand };
                    labelStatusDescription1.SetBinding(Label.TextProperty, "erefno");
                    labelStatusDescription1.SetBinding(Label.TextColorProperty, new Binding("erefno", converter: new GrievanceProgressTitleColorConverter()));
                    StackLayout labelStackLayout11 = new StackLayout();
                    labelStackLayout11.Children.Add(labelStatusDescription1);
                    labelStackLayout11.HorizontalOptions = LayoutOptions.StartAndExpand;
                    labelStackLayout11.Padding = new Thickness(0, 0, 0, 0);
                    labelStackLayout11.Spacing = 0;
                    labelStackLayout11.Padding = 0;
                    StackLayout checkstack = new StackLayout();
                    checkstack.Children.Add(labelStackLayout1);
                    checkstack.Children.Add(labelStackLayout11);
                    label.SetBinding(Label.TextProperty, "erefno");
                    label.SetBinding(Label.TextColorProperty, new Binding("erefno", converter: new GrievanceProgressTitleColorConverter()));
                    // Like stackLabel, this label is bound to hide when erefno is "6".
                    label.SetBinding(Label.IsVisibleProperty, new Binding("erefno", converter: new GrievanceProgressTitleVisibleConverter(), converterParameter: "6"));
                    StackLayout stackHorizontal1 = new StackLayout();
                    stackHorizontal1.Orientation = StackOrientation.Horizontal;
                    stackHorizontal1.Children.Add(ImageStackLayout1);
                    stackHorizontal1.Children.Add(checkstack);
                    stackHorizontal1.HorizontalOptions = LayoutOptions.StartAndExpand;
                    stackHorizontal1.Padding = new Thickness(0, 0, 0, 0);
                    StackLayout frameMain1 = new StackLayout() { Children = { stackHorizontal1 } };

                    var frame11 = new Frame() { HasShadow = false, Padding = 0, OutlineColor = Color.Transparent, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
                    frame11.Content = frameMain1;

                    var frame22 = new Frame() { HasShadow = false, Padding = 0, OutlineColor = Color.Transparent, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
                    frame22.Content = frameMain;

                    var greenFrame1 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent, Padding = 0, HeightRequest = 2 };
                    // A spacer two units high that shows only when ireadyForProgress is true; the
                    // detail loop sets that flag false on every entry.
                    greenFrame1.SetBinding(Label.IsVisibleProperty, "ireadyForProgress");
                    var stackStatus1 = new StackLayout { BackgroundColor = Color.Transparent, Children = { frame11, boxline1 }, Padding = 0};
                    var fullStackStatus1 = new StackLayout { Children = { greenFrame1, stackStatus1 }, Padding = 0 };
                    var fullStackStatus = new StackLayout { Children = { frame22, boxline } };


                    var defaultStackStatus1 = new StackLayout { BackgroundColor = Color.Transparent, Children = { frame11 }, Padding = 0 };
                    var defaultStackStatus = new StackLayout { Children = { frame22 } };
                    // The full stacks start hidden, so a cell laid out as cell 1 shows only its
                    // default stacks.
                    fullStackStatus1.IsVisible = false;
                    fullStackStatus.IsVisible = false;

                    var greenFrame = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent, Padding = 0, HeightRequest = 2 };
                    greenFrame.SetBinding(Label.IsVisibleProperty, "ireadyForProgress");
                    var stackStatus = new StackLayout { BackgroundColor = Color.Transparent, Children = { ImageStackLayout, boxline }, Padding = 0};
                    var fullStackStatus11 = new StackLayout { Children = { greenFrame, stackStatus }, Padding = 0 };
                    var fullStackStatus2 = new StackLayout { Children = { frameMain } };

                    // A green bar four units high, used only in the cell laid out as the last one.
                    var letgreenimage1 = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#008000"), Padding = 2, HeightRequest = 4 };

                    stackLabel.IsVisible = false;
                    label.HorizontalOptions = LayoutOptions.Center;

                    boxline1.IsVisible = false;
                    label1.IsVisible = false;
                    label2.IsVisible = false;
                    label3.IsVisible = false;
                    label4.IsVisible = false;
                    label5.IsVisible = false;
                    label6.IsVisible = false;

                    StackLayout outerStack = new StackLayout { BackgroundColor = Color.White, Padding = 0, Spacing = 0 };
                    // The cell background follows imagepath with the NA parameter.
                    // ProgressColorConverter gives PINK for any parameter other than FORE_COLOR
                    // and BACK_COLOR, whatever the value.
                    outerStack.SetBinding(StackLayout.BackgroundColorProperty, new Binding("imagepath", converter: new ProgressColorConverter(), converterParameter: "NA"));
                    // The layout is chosen by build order. Example with 4 entries: cells 0 and 2
                    // get the full stacks, cell 1 gets the hidden full stacks plus the default
                    // stacks, and cell 3 (Count - 1) gets the green bar with the default stacks.
                    // With 2 entries the last cell is 1 and takes the cell-1 layout, because that
                    // test comes first.
                    if (this.iteratenumber == 1)
                    {
                        outerStack.Children.Add(fullStackStatus1);
                        outerStack.Children.Add(fullStackStatus);
                        outerStack.Children.Add(defaultStackStatus1);
                        outerStack.Children.Add(defaultStackStatus);
                    }
                    else if (this.iteratenumber == 0)
                    {
                        outerStack.Children.Add(fullStackStatus11);
                        outerStack.Children.Add(fullStackStatus2);
                    }
                    else if (this.iteratenumber == detailStatusList.Count - 1)
                    {
                        outerStack.Children.Add(letgreenimage1);
                        outerStack.Children.Add(defaultStackStatus1);
                        outerStack.Children.Add(defaultStackStatus);
                    }
                    else
                    {
                        outerStack.Children.Add(fullStackStatus11);
                        outerStack.Children.Add(fullStackStatus2);
                    }

                    // The counter is only reset at the start of the next fetch, so any further
                    // cells built for this list continue counting from the current value.
                    this.iteratenumber = this.iteratenumber + 1;
                    outerStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                    return new ViewCell { View = outerStack };
                });
                // Reset before ItemsSource is set, so the first cell built sees 0.
                this.iteratenumber = 0;
                // ifont is cleared on at most the first seven entries; Take stops early on shorter
                // lists.
                foreach (var ac in detailStatusList.Take(7)) ac.ifont = false;
                // Each entry starts with imagepath "NA", a white colour, images hidden and
                // ireadyForProgress false. Its strstatustype then picks the icon: NEW gives red
                // icons, while Acknoledged and every other status give pink icons and imagepath
                // "Pink". Only the first entry gets the "2" icon, iPreviousIsPink true and a
                // coloured iColor: Red for NEW and Acknoledged, DeepPink otherwise.
                detailStatusList.ForEach((ac) =>
                {
                    ac.ireadyForProgress = false;
                    ac.imagepath = "NA";
                    ac.iColor = Color.White;
                    ac.iimagevisible = false;
                    ac.inoimagevisible = false;

                    // Both status comparisons are case-sensitive and match the spellings exactly
                    // as written here; any other text takes the last branch.
                    if (ac.strstatustype.Equals("NEW"))
                    {
                        // Icon URLs are built on HttpApp.domain. Example: a first NEW entry gets
                        // domain + "/assets/images/mobile/red2.png", and a later NEW entry gets
                        // red.png.
                        ac.ipathicon = (iPreviousBlock == true ? HttpApp.domain + "/assets/images/mobile/red2.png" : HttpApp.domain + "/assets/images/mobile/red.png");
                        ac.iColor = (iPreviousBlock == true ? Color.Red : Color.White);
                        ac.iPreviousColor = (iPreviousBlock == true ? Color.Red : Color.White);
                        ac.iPreviousIsPink = iPreviousBlock;
                        // Cleared in every branch, so from the second entry on, all entries take
                        // the plain icon and white colours.
                        iPreviousBlock = false;
                    }
                    else if (ac.strstatustype.Equals("Acknoledged"))
                    {
                        ac.ipathicon = (iPreviousBlock == true ? HttpApp.domain + "/assets/images/mobile/pink2.png" : HttpApp.domain + "/assets/images/mobile/pink.png");
                        ac.iColor = (iPreviousBlock == true ? Color.Red : Color.White);
                        ac.imagepath = "Pink";
                        ac.iPreviousColor = (iPreviousBlock == true ? Color.Red : Color.White);
                        ac.iPreviousIsPink = iPreviousBlock;
                        iPreviousBlock = false;
                    }
                    else
                    {
                        ac.ipathicon = (iPreviousBlock == true ? HttpApp.domain + "/assets/images/mobile/pink2.png" : HttpApp.domain + "/assets/images/mobile/pink.png");
                        ac.iColor = (iPreviousBlock == true ? Color.DeepPink : Color.White);
                        ac.imagepath = "Pink";
                        ac.iPreviousColor = (iPreviousBlock == true ? Color.DeepPink : Color.White);
                        ac.iPreviousIsPink = iPreviousBlock;
                        iPreviousBlock = false;
                    }
                }
                                                  );
                // Set after the flags are prepared, so the cells built from this source read the
                // prepared values.
                listProgress.ItemsSource = detailStatusList;

                // Switches to the progress view and also shows the loading frame and the dim
                // background; Loading is awaited after that.
                panList.IsVisible = false;
                panlistProgress.IsVisible = true;
                ForProgress.IsVisible = true;
                ForProgressBackground.IsVisible = true;

            }

            await Loading();
        }
        /// <summary>
        /// Returns from the progress view to the grievance list by reversing the visibility set by
        /// ProcessGrievanceDetailStatusList, including hiding the overlay; no data is fetched
        /// again.
        /// </summary>
        void OnPrevPage(object sender, EventArgs e)
        {
            panList.IsVisible = true;
            panlistProgress.IsVisible = false;
            ForProgress.IsVisible = false;
            ForProgressBackground.IsVisible = false;
        }
        /// <summary>
        /// Builds the share text with a random link suffix: "123" plus three characters drawn from
        /// multidigitnumber. Example: a drawn "k7a" gives ".../quarenex/123k7a".
        /// </summary>
        void OnShareCallForHelp(object sender, EventArgs e)
        {
            string multidigitnumber = "0123456789abcdefghijklmnopqrstuvwsxyz1234567890abcdefghijklmnrstuvwsxyz";
            string savedownload = "123" + HttpApp.GenerateString(multidigitnumber, 3);
            // The header format comes from the _SHARE_Header term, with "Hai,{0}" as the default.
            // The default uses only {0}, the user name, so a user U gives "Hai,U". The date and
            // language are passed as {1} and {2} for translations that include them.
            string shareHeader = string.Format(ConfigCommonModel.GetTerminology("_SHARE_Header", "Hai,{0}"), ConfigCommonModel.UserName, DateTime.Now.ToShortDateString(), ConfigCommonModel.language);
            // The body follows the same pattern: {0} is the link built from HttpApp.domain,
            // "/quarenex/" and savedownload.
            string shareMessage = string.Format(ConfigCommonModel.GetTerminology("_SHARE_MESSAGE", "{0}"), HttpApp.domain + "/quarenex/" + savedownload, DateTime.Now.ToShortDateString(), ConfigCommonModel.language);

            // Hands the title and text to the platform share sheet through
            // CrossShare.Current.Share, without awaiting it.
            CrossShare.Current.Share(new ShareMessage { Title = shareHeader, Text = shareMessage } );
                

        }
        /// <summary>
        /// Forwards the event to DownloadSupport without using the sender or the arguments.
        /// </summary>
        void OnDownloadPage(object sender, EventArgs e)
        {
            DownloadSupport();
        }

    }
    /// <summary>
    /// One-way converter for the grievance status text: true becomes four spaces, and false becomes
    /// the ls_Date31 label of the TrainingMessage set for the current language.
    /// </summary>
    class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to bool, so a non-bool input throws
            // InvalidCastException and null throws NullReferenceException.
            string result = "";
            result = (bool)value == true ? "    " : COMMON.Services.Services.getLabelsOnlyForCurrentLanguage("ls_Date31", COMMON.Services.Services.LanguageTypes.TrainingMessage);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack throws NotSupportedException here and in every converter below, so every
            // binding that uses them has to stay one-way.
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Turns the iresolved flag into the text, colour and background of the resolved label, chosen
    /// by the converter parameter.
    /// </summary>
    class GrievanceResolvedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if ((bool)value == true)
            {
                // LABEL_SYMBOL gives the text; any other parameter, including none, first gets
                // "Red".
                if (Equals(parameter, COMMON.Constants.LABEL_SYMBOL))
                {
                    result = "resolved";
                }
                else
                {
                    result = "Red";
                }
                // Checked after the first choice, so the background parameter replaces "Red" with
                // "White".
                if (Equals(parameter, COMMON.Constants.LABEL_BACKGROUND_COLOR))
                {
                    result = "White";
                }
            }
            else
            {
                // An unresolved row gets an empty string for every parameter, including the
                // visibility binding.
                result = "";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Maps imagepath and a role parameter to a colour constant. For FORE_COLOR, a value equal to
    /// COMMON.Constants.RED gives RED and anything else gives PINK. BACK_COLOR gives WHITE either
    /// way, and any other parameter gives PINK either way.
    /// </summary>
    class ProgressColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            // ToString is called on the bound value directly; the detail loop sets imagepath to
            // "NA" or "Pink" before the list is bound.
            if (value.ToString().Equals(COMMON.Constants.RED))
            {
                if (parameter.ToString().Equals(Constants.FORE_COLOR))
                {
                    result = Constants.RED;
                }
                else if (parameter.ToString().Equals(Constants.BACK_COLOR))
                {
                    result = Constants.WHITE;
                }
                else
                {
                    result = COMMON.Constants.PINK;
                }
            }
            else
            {
                if (parameter.ToString().Equals(Constants.FORE_COLOR))
                {
                    result = COMMON.Constants.PINK;
                }
                else if (parameter.ToString().Equals(Constants.BACK_COLOR))
                {
                    result = Constants.WHITE;
                }
                else
                {
                    result = COMMON.Constants.PINK;
                }
            }
            
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Returns "True" only for a single-space string; an empty string, null or "1" give "False".
    /// </summary>
    class GrievanceProgressLineVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if ((String)value == " ")
            {
                result = "True";
            }
            else
            {
                result = "False";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Returns "True" only for erefno "1", which the second connector line uses.
    /// </summary>
    class GrievanceProgressLine1VisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if ((String)value == "1")
            {
                result = "True";
            }
            else
            {
                result = "False";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Gives the boxed integer 20 for "6" and for every other value, so every bound corner radius
    /// is 20.
    /// </summary>
    class GrievanceProgressFrameRoundingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = "";
            if ((String)value == "6")
            {
                result = 20;
            }
            else
            {
                result = 20;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Badge visibility: returns "True" when the value equals the parameter text; example: erefno
    /// "2" with parameter "2" shows badge 3.
    /// </summary>
    class GrievanceProgressImageVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if ((String)value == parameter.ToString())
            {
                result = "True";
            }
            else
            {
                result = "False";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The inverse of the badge test: a match gives "False". Example: erefno "0" hides labelTitle1
    /// and leaves labelTitle2 to labelTitle6 visible.
    /// </summary>
    class GrievanceProgressTitleVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            if ((String)value == parameter.ToString())
            {
                result = "False";
            }
            else
            {
                result = "True";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    class GrievanceProgressTitleColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            // The bindings that use this converter pass no parameter, so parameter?.ToString() is
            // null. Only a null erefno then gives "Red", and any string gives "#008ac0".
            if ((String)value == parameter?.ToString())
            {
                result = "Red";
            }
            else
            {
                result = "#008ac0";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}

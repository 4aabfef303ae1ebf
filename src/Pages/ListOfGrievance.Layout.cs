/*
 * Builds the grievance page in code, with a hidden loading overlay stacked over the main panels.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    public partial class ListOfGrievance : global::Xamarin.Forms.ContentPage
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("backgroundColor", Color.FromHex("#F7FDFF"));
            resources.Add("labelColor", Color.FromHex("#4472C4"));
            resources.Add("textboxBGColor", Color.FromHex("#FFFFFF"));
            resources.Add("textboxColor", Color.FromHex("#074977"));
            resources.Add("btnColorLogin", Color.FromHex("#C00000"));
            resources.Add("btnColorRegister", Color.FromHex("#0070C0"));
            resources.Add("colorWhite", Color.FromHex("#FFFFFF"));
            resources.Add("listBorderColor", Color.FromHex("#C9ECF7"));
            resources.Add("mainHeaderColor", Color.FromHex("#00B0F0"));
            resources.Add("linkColor", Color.FromHex("#0070C0"));
            resources.Add("orangeLight", Color.FromHex("#F76D45"));
            resources.Add("orangePrimary", Color.FromHex("#FF5722"));
            resources.Add("orangeDark", Color.FromHex("#E64A19"));
            resources.Add("pinkLight", Color.FromHex("#EA3874"));
            resources.Add("pinkPrimary", Color.FromHex("#E91E63"));
            resources.Add("pinkDark", Color.FromHex("#9C0A3C"));
            resources.Add("asphaltLight", Color.FromHex("#6D8491"));
            resources.Add("asphaltPrimary", Color.FromHex("#5C7D90"));
            resources.Add("asphaltDark", Color.FromHex("#233743"));
            resources.Add("blueLight", Color.FromHex("#71E5FF"));
            resources.Add("bluePrimary", Color.FromHex("#4FCAE6"));
            resources.Add("blueDark", Color.FromHex("#258499"));
            resources.Add("indigoLight", Color.FromHex("#5362B6"));
            resources.Add("indigoPrimary", Color.FromHex("#3F51B5"));
            resources.Add("indigoDark", Color.FromHex("#172468"));
            resources.Add("tealLight", Color.FromHex("#7AD5C9"));
            resources.Add("tealPrimary", Color.FromHex("#6AB9AF"));
            resources.Add("tealDark", Color.FromHex("#457972"));
            resources.Add("purpleLight", Color.FromHex("#A38FCE"));
            resources.Add("purplePrimary", Color.FromHex("#9378CD"));
            resources.Add("purpleDark", Color.FromHex("#533D80"));
            resources.Add("greenLight", Color.FromHex("#9FE168"));
            resources.Add("greenPrimary", Color.FromHex("#91E04F"));
            resources.Add("greenDark", Color.FromHex("#579325"));
            resources.Add("redLight", Color.FromHex("#FF866D"));
            resources.Add("redPrimary", Color.FromHex("#F56D50"));
            resources.Add("redDark", Color.FromHex("#A83D26"));
            resources.Add("yellowLight", Color.FromHex("#FFE45C"));
            resources.Add("yellowPrimary", Color.FromHex("#F5D740"));
            resources.Add("yellowDark", Color.FromHex("#D1B941"));
            resources.Add("grayUltraLight", Color.FromHex("#FFFFFF"));
            resources.Add("grayLight", Color.FromHex("#F2F2F2"));
            resources.Add("grayPrimary", Color.FromHex("#B9B9B9"));
            resources.Add("grayDark", Color.FromHex("#959595"));
            resources.Add("grayMedium", Color.FromHex("#B9B9B9"));

            double buttonMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            double labelMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            var backgroundStyle = new Style(typeof(Button));
            backgroundStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["backgroundColor"] });
            resources.Add("backgroundStyle", backgroundStyle);

            var gDetails = new Style(typeof(Button));
            gDetails.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Red });
            gDetails.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            gDetails.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMedium });
            gDetails.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["btnColorLogin"] });
            resources.Add("gDetails", gDetails);

            var btnLoginStyle = new Style(typeof(Button));
            btnLoginStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            btnLoginStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            btnLoginStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMedium });
            btnLoginStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["btnColorLogin"] });
            resources.Add("btnLoginStyle", btnLoginStyle);

            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMedium });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = resources["btnColorRegister"] });
            resources.Add("buttonStyle", buttonStyle);

            var linkStyle = new Style(typeof(Button));
            linkStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = resources["redLight"] });
            linkStyle.Setters.Add(new Setter { Property = Button.BorderRadiusProperty, Value = 4 });
            linkStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            linkStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMedium });
            linkStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            resources.Add("linkStyle", linkStyle);

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["labelColor"] });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnPlatform<double> { iOS = 20d, Android = 25d } });
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
            resources.Add("labelStyle", labelStyle);

            var header = new Style(typeof(Label)) { BasedOn = labelStyle };
            header.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
            header.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = resources["mainHeaderColor"] });
            resources.Add("header", header);

            var listviewlabel = new Style(typeof(Label)) { BasedOn = labelStyle };
            listviewlabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
            listviewlabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = labelMedium });
            resources.Add("listviewlabel", listviewlabel);

            Resources = resources;

            btnaddnewgrievance = new Button
            {
                Style = buttonStyle,
                Text = "Add New",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnaddnewgrievance.Clicked += OnShowAddNewGrievance;

            btnrefresh = new Button
            {
                Style = buttonStyle,
                Text = "Refresh",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnrefresh.Clicked += OnListRefresh;

            panListViewInner11 = new StackLayout
            {
                Padding = new Thickness(2),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            panListViewInner11.Children.Add(btnaddnewgrievance);
            panListViewInner11.Children.Add(btnrefresh);

            var listHeader = new Label
            {
                Text = "List of Grievances",
                Style = header,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20
            };

            listGrievances = new ListView { HasUnevenRows = true };
            listGrievances.ItemTapped += OnListItemClicked;
            listGrievances.ItemTemplate = new DataTemplate(new GrievanceItemTemplate { root = this }.LoadDataTemplate);

            panListViewInner = new StackLayout { Padding = new Thickness(2) };
            panListViewInner.Children.Add(listHeader);
            panListViewInner.Children.Add(listGrievances);

            panList = new StackLayout
            {
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            panList.Children.Add(panListViewInner11);
            panList.Children.Add(panListViewInner);

            lblprogressheader = new Label
            {
                Text = "Grievance Progress",
                Style = header,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20
            };

            listProgress = new ListView
            {
                HasUnevenRows = true,
                BackgroundColor = (Color)resources["backgroundColor"]
            };
            listProgress.ItemTemplate = new DataTemplate(new ProgressItemTemplate { root = this }.LoadDataTemplate);

            panlistProgress = new StackLayout
            {
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            panlistProgress.Children.Add(lblprogressheader);
            panlistProgress.Children.Add(listProgress);

            lblheaderrating = new Label
            {
                Text = "Are you satisfied? ",
                Style = header,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 24
            };

            img1 = new Image
            {
                Source = ImageSource.FromFile("Yes0.png"),
                WidthRequest = 100,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var yesTap = new TapGestureRecognizer();
            yesTap.Tapped += OnTapImages;
            img1.GestureRecognizers.Add(yesTap);

            img2 = new Image
            {
                Source = ImageSource.FromFile("No0.png"),
                WidthRequest = 100,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            var noTap = new TapGestureRecognizer();
            noTap.Tapped += OnTapImages;
            img2.GestureRecognizers.Add(noTap);

            var ratingImages = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.LightBlue,
                Spacing = 1,
                Margin = new Thickness(70, 0, 40, 0)
            };
            ratingImages.Children.Add(img1);
            ratingImages.Children.Add(img2);

            btnbackfromrating = new Button
            {
                Style = btnLoginStyle,
                TextColor = Color.White,
                Text = "CANCEL"
            };
            btnbackfromrating.Clicked += OnCancel;

            var cancelPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            cancelPanel.Children.Add(btnbackfromrating);

            btnaddrating = new Button
            {
                Style = buttonStyle,
                Text = "SUBMIT"
            };
            btnaddrating.Clicked += OnAddNewRating;

            var submitPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            submitPanel.Children.Add(btnaddrating);

            var ratingButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5)
            };
            ratingButtons.Children.Add(cancelPanel);
            ratingButtons.Children.Add(submitPanel);

            var ratingPanel = new StackLayout
            {
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.LightBlue,
                Margin = new Thickness(2, 2, 2, 2)
            };
            ratingPanel.Children.Add(lblheaderrating);
            ratingPanel.Children.Add(ratingImages);
            ratingPanel.Children.Add(ratingButtons);

            panNewRating = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)resources["backgroundColor"]
            };
            panNewRating.Children.Add(ratingPanel);

            stackMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = backgroundStyle
            };
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1, 1));
            stackMain.Children.Add(panList);
            stackMain.Children.Add(panlistProgress);
            stackMain.Children.Add(panNewRating);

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
                FontSize = labelMedium,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 40, 0)
            };

            var progressContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10)
            };
            progressContent.Children.Add(ToProgressBar);
            progressContent.Children.Add(lblLoad);

            var progressFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 10f,
                Content = progressContent
            };
            AbsoluteLayout.SetLayoutFlags(progressFrame, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(progressFrame, new Rectangle(0, 0, 1, 1));

            ForProgress = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(ForProgress, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgress, new Rectangle(0, 0, 1, 1));
            ForProgress.Children.Add(progressFrame);

            var root = new AbsoluteLayout();
            root.Children.Add(stackMain);
            root.Children.Add(ForProgressBackground);
            root.Children.Add(ForProgress);

            Content = root;
        }
    }
}

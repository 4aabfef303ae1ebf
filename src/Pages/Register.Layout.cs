/*
 * Builds the registration page's control tree in code: a header, a hidden back/login row, and a
 * scrolling stack with a registration-type choice, the form, captcha, submit button and OTP panel.
 * Dimming and message overlays are layered above it in an absolute layout. The fields keep
 * references so the class can toggle visibility and read input after setup.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Security;
using System.Linq;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using static LormeLin.Pages.Register;
namespace LormeLin.Pages
{
    public partial class Register: ContentPage
    {
        private StackLayout btnBackLogin;
        private Label lbl_back;
        private Label lbl_Login;
        private StackLayout stackMain;
        private StackLayout stackChoice;
        private StackLayout registerLayout;
        private Label lbl_usertype;
        private Entry txtname;
        private Entry txticno;
        private Entry txtmobileno;
        private Entry txtpan;
        private Entry txtemail;
        private DatePicker dob;
        private Label labeldor;
        private DatePicker dor;
        private Label labelULS;
        private Picker pickerUnit;
        private Label labelNOK;
        private Entry txtNOK;
        private Label labelRelation;
        private Picker pickerRelation;
        /// <summary>
        /// Rows split 0.7/0.3 star: the canvas and refresh image (0.8/0.2 columns) sit above the
        /// captcha entry.
        /// </summary>
        private StackLayout captchaLayout;
        private SKCanvasView canvasView;
        private Entry captahaEntry;
        private StackLayout stackButtons;
        private Button btnregister;
        private StackLayout panVerify;
        private Entry txtotp;
        private Button btnvalidateotp;
        private StackLayout ForProgressBackground;
        private StackLayout ForProgress;
        private ActivityIndicator ToProgressBar;
        private Label lblProgress;
        private StackLayout ForProgressBackground1;
        private StackLayout ForALertNOK;
        private Label txtInstruactionsNOK;

        /// <summary>
        /// Overlays are added to rootLayout after pageStack so they draw on top, each stretched
        /// over the page by proportional bounds (0,0,1,1).
        /// </summary>
        private void InitializeComponent()
        {
            Color pageColor = Color.FromHex("#F7FDFF");
            Color headerColor = Color.FromHex("#00B0F0");
            Color buttonColor = Color.FromHex("#0070C0");
            Color captionColor = Color.FromHex("#4472C4");
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double largeSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double buttonSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = pageColor;

            var rootLayout = new AbsoluteLayout();

            var pageStack = new StackLayout();
            AbsoluteLayout.SetLayoutFlags(pageStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(pageStack, new Rectangle(0, 0, 1, 1));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = headerColor,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            header.Children.Add(new Label
            {
                Text = "AR QUARENEX",
                FontSize = 30,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.End
            });
            header.Children.Add(new Image
            {
                Source = ImageSource.FromFile("vallebexRifleLogo.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 65
            });
            pageStack.Children.Add(header);

            btnBackLogin = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                IsVisible = false
            };
            lbl_back = new Label
            {
                Text = " BACK ",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                FontSize = mediumSize,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 10, 10, 10)
            };
            btnBackLogin.Children.Add(lbl_back);
            lbl_Login = new Label
            {
                Text = " LOGIN ",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = buttonColor,
                FontSize = mediumSize,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(10, 10, 10, 10)
            };
            btnBackLogin.Children.Add(lbl_Login);
            pageStack.Children.Add(btnBackLogin);

            var scroll = new ScrollView();
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, 1, 1));

            stackMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = pageColor
            };

            stackChoice = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = pageColor,
                IsVisible = true,
                Margin = new Thickness(10, 10, 10, 10)
            };
            stackChoice.Children.Add(new Label
            {
                Text = "CHOOSE TYPE OF REGISTRATION",
                FontSize = mediumSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = buttonColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });
            var officerButton = new Button
            {
                Text = "Serving Officer",
                TextColor = Color.White,
                HeightRequest = 50,
                BackgroundColor = buttonColor,
                FontSize = buttonSize,
                Margin = new Thickness(0, 10, 0, 10)
            };
            officerButton.Clicked += OnClickAR;
            stackChoice.Children.Add(officerButton);
            var servingButton = new Button
            {
                Text = "Serving JCO/OR",
                TextColor = Color.White,
                HeightRequest = 50,
                BackgroundColor = buttonColor,
                FontSize = buttonSize,
                Margin = new Thickness(0, 10, 0, 10)
            };
            servingButton.Clicked += OnClickServing;
            stackChoice.Children.Add(servingButton);
            var exServicemenButton = new Button
            {
                Text = "All Ranks Ex-Servicemen",
                TextColor = Color.White,
                HeightRequest = 50,
                BackgroundColor = buttonColor,
                FontSize = buttonSize,
                Margin = new Thickness(0, 10, 0, 10)
            };
            exServicemenButton.Clicked += OnClickESM;
            stackChoice.Children.Add(exServicemenButton);
            stackMain.Children.Add(stackChoice);

            registerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = pageColor,
                IsVisible = false
            };
            var formFrame = new Frame
            {
                Margin = new Thickness(8, 20, 8, 10)
            };
            var formStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(2, 0, 2, 0)
            };
            formStack.Children.Add(new Label
            {
                Text = "REGISTER",
                TextColor = buttonColor,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = largeSize,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 20)
            });
            lbl_usertype = new Label
            {
                TextColor = buttonColor,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = mediumSize,
                HorizontalTextAlignment = TextAlignment.Center
            };
            formStack.Children.Add(lbl_usertype);
            formStack.Children.Add(new Label { Text = "Last Name", TextColor = captionColor, FontSize = smallSize });
            txtname = new Entry { Placeholder = "HINT: Kumar, Thapa" };
            formStack.Children.Add(txtname);
            formStack.Children.Add(new Label { Text = "Regimental Number (only digits)", TextColor = captionColor, FontSize = smallSize });
            txticno = new Entry { Placeholder = "HINT: 123, 56789" };
            formStack.Children.Add(txticno);
            formStack.Children.Add(new Label { Text = "Mobile Number (without 0 or +91)", FontSize = smallSize, TextColor = captionColor });
            txtmobileno = new Entry { Placeholder = "HINT: 9000012345" };
            formStack.Children.Add(txtmobileno);
            formStack.Children.Add(new Label { Text = "PAN Number", TextColor = captionColor, FontSize = smallSize });
            txtpan = new Entry { Placeholder = "HINT: AAAPL1234C" };
            formStack.Children.Add(txtpan);
            formStack.Children.Add(new Label { Text = "Email Address", TextColor = captionColor, FontSize = smallSize });
            txtemail = new Entry { Placeholder = "HINT: abc@mail.example" };
            formStack.Children.Add(txtemail);
            formStack.Children.Add(new Label { Text = "Date Of Birth", TextColor = captionColor, FontSize = smallSize });
            dob = new DatePicker();
            formStack.Children.Add(dob);
            labeldor = new Label { Text = "Date Of Retirement", TextColor = captionColor, FontSize = smallSize, IsVisible = false };
            formStack.Children.Add(labeldor);
            dor = new DatePicker { IsVisible = false };
            formStack.Children.Add(dor);
            labelULS = new Label { Text = "Last Unit Served", TextColor = captionColor, FontSize = smallSize, IsVisible = false };
            formStack.Children.Add(labelULS);
            pickerUnit = new Picker { Title = "Select Your Last Unit Served" };
            pickerUnit.SetBinding(Picker.ItemsSourceProperty, "UnitList");
            pickerUnit.ItemDisplayBinding = new Binding("unitName");
            pickerUnit.SetBinding(Picker.SelectedItemProperty, "uid");
            pickerUnit.SelectedIndexChanged += OnSelectedUnitChanged;
            pickerUnit.IsVisible = false;
            formStack.Children.Add(pickerUnit);
            labelNOK = new Label { Text = "Name of NOK - Next of Kin (Fullname)", TextColor = captionColor, FontSize = smallSize, IsVisible = false };
            formStack.Children.Add(labelNOK);
            txtNOK = new Entry { Placeholder = "HINT: RAM KUMAR, MONU SINGH", IsVisible = false };
            formStack.Children.Add(txtNOK);
            labelRelation = new Label { Text = "Relation With NOK", TextColor = captionColor, FontSize = smallSize, IsVisible = false };
            formStack.Children.Add(labelRelation);
            pickerRelation = new Picker { Title = "Select Your Relation With NOK" };
            pickerRelation.SelectedIndexChanged += OnPickerSelectedIndexChanged;
            pickerRelation.IsVisible = false;
            pickerRelation.ItemsSource = new string[] { "FATHER", "MOTHER", "WIFE", "DAUGHTER", "SON" };
            formStack.Children.Add(pickerRelation);
            formFrame.Content = formStack;
            registerLayout.Children.Add(formFrame);
            stackMain.Children.Add(registerLayout);

            captchaLayout = new StackLayout
            {
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 5),
                IsVisible = false
            };
            var captchaGrid = new Grid();
            captchaGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) });
            captchaGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) });
            captchaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var captchaImageStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(captchaImageStack, 0);
            Grid.SetColumn(captchaImageStack, 0);
            var captchaImageGrid = new Grid();
            captchaImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            captchaImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            captchaImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            canvasView = new SKCanvasView();
            Grid.SetRow(canvasView, 0);
            Grid.SetColumn(canvasView, 0);
            captchaImageGrid.Children.Add(canvasView);
            var refreshImage = new Image
            {
                Source = ImageSource.FromFile("refresh.png"),
                Margin = new Thickness(10)
            };
            Grid.SetRow(refreshImage, 0);
            Grid.SetColumn(refreshImage, 1);
            var refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += OnRefreshCaptcha;
            refreshImage.GestureRecognizers.Add(refreshTap);
            captchaImageGrid.Children.Add(refreshImage);
            captchaImageStack.Children.Add(captchaImageGrid);
            captchaGrid.Children.Add(captchaImageStack);
            var captchaEntryStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(captchaEntryStack, 1);
            Grid.SetColumn(captchaEntryStack, 0);
            captahaEntry = new Entry { Placeholder = "Enter captcha here" };
            captchaEntryStack.Children.Add(captahaEntry);
            captchaGrid.Children.Add(captchaEntryStack);
            captchaLayout.Children.Add(captchaGrid);
            stackMain.Children.Add(captchaLayout);

            stackButtons = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = pageColor,
                IsVisible = false
            };
            btnregister = new Button
            {
                TextColor = Color.White,
                HeightRequest = 50,
                BackgroundColor = buttonColor,
                FontSize = buttonSize,
                Text = "Submit",
                Margin = new Thickness(0, 10, 0, 10)
            };
            btnregister.Clicked += OnRegister;
            stackButtons.Children.Add(btnregister);
            stackMain.Children.Add(stackButtons);

            panVerify = new StackLayout
            {
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };
            panVerify.Children.Add(new Label
            {
                Text = "Verify OTP",
                FontSize = largeSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = buttonColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            });
            panVerify.Children.Add(new Label
            {
                Text = "Enter",
                FontSize = smallSize,
                TextColor = captionColor,
                FontFamily = "SegoeUI"
            });
            var otpStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtotp = new Entry
            {
                Placeholder = "Enter OTP",
                Keyboard = Keyboard.Numeric,
                WidthRequest = 250,
                Margin = new Thickness(1, 1, 1, 1)
            };
            otpStack.Children.Add(txtotp);
            panVerify.Children.Add(otpStack);
            btnvalidateotp = new Button
            {
                TextColor = Color.White,
                HeightRequest = 50,
                BackgroundColor = buttonColor,
                FontSize = buttonSize,
                Text = "Verify OTP"
            };
            btnvalidateotp.Clicked += OnVerifyOTP;
            panVerify.Children.Add(btnvalidateotp);
            var resendLabel = new Label
            {
                Text = "Resend OTP",
                TextColor = Color.Red,
                FontSize = mediumSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            var resendTap = new TapGestureRecognizer();
            resendTap.Tapped += OnResend;
            resendLabel.GestureRecognizers.Add(resendTap);
            panVerify.Children.Add(resendLabel);
            stackMain.Children.Add(panVerify);

            scroll.Content = stackMain;
            pageStack.Children.Add(scroll);
            rootLayout.Children.Add(pageStack);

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
            rootLayout.Children.Add(ForProgressBackground);

            ForProgress = new StackLayout
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(ForProgress, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgress, new Rectangle(0, 0, 1, 1));
            var progressFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 10
            };
            AbsoluteLayout.SetLayoutFlags(progressFrame, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(progressFrame, new Rectangle(0, 0, 1, 1));
            var progressStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10)
            };
            ToProgressBar = new ActivityIndicator
            {
                Color = Color.FromHex("#00B8F8"),
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(40, 0, 10, 0)
            };
            progressStack.Children.Add(ToProgressBar);
            lblProgress = new Label
            {
                Text = "Registration in progress...",
                TextColor = Color.Black,
                FontSize = mediumSize,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 40, 0)
            };
            progressStack.Children.Add(lblProgress);
            progressFrame.Content = progressStack;
            ForProgress.Children.Add(progressFrame);
            rootLayout.Children.Add(ForProgress);

            ForProgressBackground1 = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(ForProgressBackground1, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForProgressBackground1, new Rectangle(0, 0, 1, 1));
            rootLayout.Children.Add(ForProgressBackground1);

            ForALertNOK = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(ForALertNOK, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ForALertNOK, new Rectangle(0, 0, 1, 1));
            var alertFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 10,
                Margin = new Thickness(20, 20, 20, 20)
            };
            AbsoluteLayout.SetLayoutFlags(alertFrame, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(alertFrame, new Rectangle(0, 0, 1, 1));
            var alertStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10)
            };
            txtInstruactionsNOK = new Label
            {
                TextColor = Color.Black,
                FontSize = mediumSize,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 10, 10, 10)
            };
            alertStack.Children.Add(txtInstruactionsNOK);
            var okLabel = new Label
            {
                Text = "OK",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumSize
            };
            var okTap = new TapGestureRecognizer();
            okTap.Tapped += onOKayNOK;
            okLabel.GestureRecognizers.Add(okTap);
            alertStack.Children.Add(okLabel);
            alertFrame.Content = alertStack;
            ForALertNOK.Children.Add(alertFrame);
            rootLayout.Children.Add(ForALertNOK);

            Content = rootLayout;
        }
    }
}

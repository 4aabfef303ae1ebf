/*
 * Runs a registration page that moves between a choice stack and a registration layout, draws a
 * locally generated captcha with SkiaSharp, caps the length of three entries, and sends unit-list
 * and OTP-verification requests through a RestService under the "Register" tag. GenerateCaptcha
 * writes captchaCode and invalidates the canvas, and the paint handler then draws whatever
 * captchaCode holds. servingType is set when a choice is picked and is sent later with the OTP
 * request. lastUnitId is filled by indexing unitLists with the picker's selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Newtonsoft.Json.Linq;
using LormeLin.Models;

using System.Threading.Tasks;

using LormeLin.Data;
using System.Linq;
using Newtonsoft.Json;
using LormeLin.Pages;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        //------captcha
        SKImageInfo info;
        SKSurface surface;
        SKCanvas canvas;
        List<UnitList> unitLists = new List<UnitList>();
        public string lastUnitId = "";
        /// <summary>
        /// Starts at 5 and is changed only by OnClickServing, which sets it to 1. OnVerifyOTP sends
        /// it as registerType, so choosing the ESM path leaves it at 5 or at any earlier value.
        /// </summary>
        int servingType = 5;
        /// <summary>
        /// Holds the text the paint handler draws, so it is replaced each time GenerateCaptcha
        /// runs.
        /// </summary>
        string captchaCode = "";
        int flag = 0;
        string relation = "";

        protected override void OnAppearing()
        {
            base.OnAppearing();
            showProgress();
            hideProgress();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            showProgress();
            hideProgress();
        }
        public Register()
        {
            InitializeComponent();
            panVerify.IsVisible = false;
            App.ActiveMainLayoutR = this;
            txtmobileno.Keyboard = Keyboard.Numeric;
            txticno.Keyboard = Keyboard.Numeric;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = new Command(() => OnLoginClick());
            lbl_Login.GestureRecognizers.Add(tapGestureRecognizer);

            TapGestureRecognizer tapGestureRecognizerb = new TapGestureRecognizer();
            tapGestureRecognizerb.Command = new Command(() => OnClickBack());
            lbl_back.GestureRecognizers.Add(tapGestureRecognizerb);
            //--------captcha
            this.canvasView.PaintSurface += OnCanvasViewPaintSurface;

            // An entry longer than 10 characters loses its last character, and setting Text fires
            // this handler again. A paste that makes 12 characters is therefore trimmed to 11,
            // then to 10, one event at a time.
            txtmobileno.TextChanged += (sender, args) =>
            {
                string text = txtmobileno.Text;
                if (text.Length > 10)
                {
                    text = text.Remove(text.Length - 1);
                    txtmobileno.Text = text;
                }
            };

            txtpan.TextChanged += (sender, args) =>
            {
                string text = txtpan.Text;
                if (text.Length > 10)
                {
                    text = text.Remove(text.Length - 1);
                    txtpan.Text = text;
                }
            };

            // The captcha entry is capped at 10 characters, although the generated code has 6.
            captahaEntry.TextChanged += (sender, args) =>
            {
                string text = captahaEntry.Text;
                if (text.Length > 10)
                {
                    text = text.Remove(text.Length - 1);
                    captahaEntry.Text = text;
                }
            };

            // Builds the first code here, so the initial paint already has text to draw.
            GenerateCaptcha();
            hideProgress();

            txtInstruactionsNOK.Text = "To be filled only if the person is not alive, else should be kept blank.";
           
            

            this.txtNOK.Focused += onFocusedNOK;
            
        }

       
        public void OnRefreshCaptcha(object sender, EventArgs e)
        {
            GenerateCaptcha();

        }

        /// <summary>
        /// Builds a six-character code from a 57-character alphabet that leaves out 0, I, O, l and
        /// o, picking each character with rand.Next(57), which gives an index from 0 to 56.
        /// </summary>
        public void GenerateCaptcha()
        {

            var rand = new Random();
            var chars = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz";
            var sb = new StringBuilder();

            for (int i = 0; i < 6; i++)
            {
                sb.Append(chars[rand.Next(chars.Length)]);
                // captchaCode is rewritten on every pass, so it holds the complete six-character code
                // only after the loop ends; the painter draws whatever captchaCode holds.
                captchaCode = sb.ToString();
            }



            // Asks the canvas to repaint, which runs OnCanvasViewPaintSurface with the new code.
            canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Clears the canvas and centres the text on it. MeasureText gives bounds relative to the
        /// text origin, so subtracting MidX and MidY puts the centre of the bounds at the canvas
        /// centre. For example, on a 600×200 canvas with bounds MidX 150 and MidY -35, the text is
        /// drawn at (150, 135).
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            info = args.Info;

            surface = args.Surface;
            canvas = surface.Canvas;


            canvas.Clear(SKColor.Parse("#f7fdff"));

            // Draw text
            using (var paint = new SKPaint())
            {
                paint.TextSize = 100.0f;
                paint.IsAntialias = true;
                paint.Style = SKPaintStyle.Fill;

                paint.Color = new SKColor(132, 112, 255);

                paint.IsStroke = false;
                paint.StrokeJoin = SKStrokeJoin.Round;

                // Integer division happens before the conversion to float, so an odd width such as
                // 601 gives 300.
                float xText = info.Width / 2;
                float yText = info.Height / 2;
                SKRect size;

                size = new SKRect();

                paint.MeasureText(captchaCode, ref size);
                float xDraw = xText - size.MidX;
                float yDraw = yText - size.MidY;

                // Shears x by 0.25 times y for every later draw in this call, which slants both
                // the code and the dashes.
                canvas.Skew(0.25f, 0);

                canvas.DrawText(captchaCode, xDraw, yDraw, paint);

                // Measures the dashes into the same rectangle and centres them the same way, so
                // they strike through the code.
                paint.MeasureText("----------------", ref size);
                xDraw = xText - size.MidX;
                yDraw = yText - size.MidY;
                canvas.DrawText("----------------", xDraw, yDraw, paint);
            }
        }



        private void OnLoginClick()
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Acts only while the registration layout is showing, then returns to the choice stack.
        /// Unlike OnClickBack, it leaves btnBackLogin and panVerify as they are.
        /// </summary>
        public async Task BackButtonPressed()
        {
            
            if (registerLayout.IsVisible == true)
            {
                stackButtons.IsVisible = registerLayout.IsVisible = captchaLayout.IsVisible = false;
                stackChoice.IsVisible = true;
              
            }
           


        }
        private void OnClickBack()
        {
            // Hides every registration element, including the verification panel, before the
            // choice stack is shown again.
            stackButtons.IsVisible = btnBackLogin.IsVisible = registerLayout.IsVisible = panVerify.IsVisible = captchaLayout.IsVisible = false;
            stackChoice.IsVisible = true;
            
        }

        private void OnClickServing(object sender, EventArgs e)
        {
            servingType = 1;
            lbl_usertype.Text = "SERVING JCO/OR";
            stackChoice.IsVisible = false;
            stackButtons.IsVisible = btnBackLogin.IsVisible = registerLayout.IsVisible = captchaLayout.IsVisible = true;
        }

        /// <summary>
        /// Leaves servingType unchanged and shows the progress indicator without hiding it here.
        /// </summary>
        private void OnClickESM(object sender, EventArgs e)
        {
            lblProgress.Text = "Loading";
            showProgress();
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "GET_UNIT_LIST";

            RestService restService = new RestService();
            restService.CallService("Register", request);

        }

        private void OnSelectedUnitChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;

            // Uses the picker's index directly into unitLists, so the picker's items must be in
            // the same order as that list.
            lastUnitId = unitLists[picker.SelectedIndex].uid;

        }



        /// <summary>
        /// Shows progress before validating and hides it only when validation fails. The null and
        /// empty checks run before Length is read. A code of exactly 6 characters is sent together
        /// with the identity values held on App, not values read from this page's entries.
        /// </summary>
        public void OnVerifyOTP(object sender, EventArgs e)
        {

            lblProgress.Text = "Verifying...";
            showProgress();
            if (txtotp.Text != null && txtotp.Text != "" && txtotp.Text.Length == 6)
            {

                dynamic request = new JObject();
                request["srvcID"] = "F000";
                request["eventTyp"] = "VERIFY_OTP";
                request["icno"] = App.regtno;
                request["mobileno"] = App.mobileno;
                request["lastname"] = App.lastname;
                request["otp"] = txtotp.Text;
                request["registerType"] = servingType;

                RestService restService = new RestService();
                restService.CallService("Register", request);
            }
            else
            {
                hideProgress();
                DisplayAlert("Invalid Operation", "Please Enter a Valid OTP", "Ok");
            }


        }
    }
}

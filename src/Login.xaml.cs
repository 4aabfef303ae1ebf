/*
 * Runs the login screen. The constructor starts a version check, clears a temp folder on external
 * storage and wires the label taps. The other actions either open a page or build a JObject
 * request (service id, event type, extra fields) and pass it to RestService.CallService.
 * OnDataReceivedAsync parses a JSON reply, checks r_code, then branches on eventTyp: GET_VERSION1
 * may prompt for an update, GETPDF hands a base64 file to HandlePdf, and LOGIN copies user fields
 * onto static App members before choosing the next page. showProgress and hideProgress toggle a
 * loading overlay and enable or disable stackMain around this work.
 */
using System;
using System.Linq;
using System.Text;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using LormeLin.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LormeLin.Pages;
using LormeLin.Interfaces;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LormeLin.Models;
using Environment = Android.OS.Environment;

namespace LormeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// showProgress followed at once by hideProgress leaves the overlay hidden and stackMain
        /// enabled. The only lasting change from showProgress is lblLoad's text being set to
        /// Loading....
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            showProgress();
            hideProgress();
        }

        /// <summary>
        /// Same net effect as in OnAppearing: the overlay ends up hidden and stackMain enabled.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            showProgress();
            hideProgress();
        }

        /// <summary>
        /// InitializeComponent has to run first, because every named control used below (pImage,
        /// txtloginid, the labels) is created by it.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            pImage.Source = "show.png";

            //check for version
            JObject jSignpackage = new JObject();
            // This request sets no progress overlay. Its reply is handled by the GET_VERSION1
            // branch of OnDataReceivedAsync, which compares the returned version with
            // App.app_version.
            jSignpackage["srvcID"] = "F200";
            jSignpackage["eventTyp"] = "GET_VERSION1";
            jSignpackage["REMOTE_ADDR"] = "REMOTE_ADDR";
            RestService restService = new RestService();
            restService.CallService("VERSION_TEMP", jSignpackage);

            //deleting temp files
            try
            {
                // Everything under GALVAVEL/Temp on external storage is removed each time this page
                // is built. If deletion fails, the error is ignored so the login screen still
                // opens.
                string tempPath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "GALVAVEL", "Temp");
                // The Exists check skips DeleteDirectory on a first run, when there is no folder
                // to remove.
                if (System.IO.Directory.Exists(tempPath))
                {
                    DeleteDirectory(tempPath);
                }

            }
            catch (Exception ex)
            { }
            txtloginid.Keyboard = Keyboard.Numeric;
            hideProgress();
            // Keeps a static reference to this page on App.
            App.ActiveMainLayout = this;
            // Labels have no click event, so taps are caught with gesture recognizers. Four of
            // them open a page; Help sends a request instead.
            lbl_Register.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => OnRegisterClick()) });
            lbl_Forgot.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => OnForgotClicked()) });
            lbl_ResetPwd.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => OnResetClicked()) });
            lbl_ReportProblem.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => OnReportClicked()) });
            lbl_Help.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => OnHelpClicked()) });
        }

        public async void OnLogOut()
        {
            await Navigation.PushAsync(new Login());
            // ToList takes a snapshot first, so pages can be removed without changing the
            // collection that is being enumerated.
            foreach (Page p in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(p);
            }
        }

        private void OnRegisterClick()
        {
            Navigation.PushAsync(new Register());
        }

        private void OnForgotClicked()
        {
            Navigation.PushAsync(new ForgotPassword());
        }
        private void OnResetClicked()
        {
            Navigation.PushAsync(new ResetPassword());
        }
        private void OnReportClicked()
        {
            Navigation.PushAsync(new ReportProblem());
        }
        private void OnHelpClicked()
        {
            // Asks for the PDF with pdf_id 16. The GETPDF branch of OnDataReceivedAsync passes the
            // reply to HandlePdf, which hides the overlay shown below.
            JObject jSignpackage = new JObject();
            jSignpackage["srvcID"] = "F200";
            jSignpackage["eventTyp"] = "GETPDF";
            jSignpackage["REMOTE_ADDR"] = "REMOTE_ADDR";
            jSignpackage["pdf_id"] = "16";
            RestService restService = new RestService();
            restService.CallService("MainPage", jSignpackage);
            showProgress();
        }

        public void OnLogin(object sender, EventArgs e)
        {
            showProgress();
            // The request is sent only when both fields hold text and App.type is not -1; App.type
            // is set by the picker handler. Otherwise the overlay shown just above is hidden again
            // and an alert is displayed.
            if ((txtloginid.Text != null) && (txtloginid.Text != "") && (txtloginpassword.Text != "" && txtloginpassword.Text != null) && (App.type != -1))
            {
                //getting Hash for login password
                JObject jSignpackage = new JObject();
                jSignpackage["srvcID"] = "F000";
                jSignpackage["eventTyp"] = "LOGIN";
                jSignpackage["REMOTE_ADDR"] = "REMOTE_ADDR";
                jSignpackage["loginid"] = txtloginid.Text;
                // The password is sent as a lowercase SHA-256 hex string, never as plain text.
                jSignpackage["password"] = getHashSha256(txtloginpassword.Text);
                jSignpackage["type"] = App.type;
                RestService restService = new RestService();
                restService.CallService("MainPage", jSignpackage);
            }
            else
            {
                hideProgress();
                DisplayAlert("Login", "Please Enter All Credentials", "Ok");
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of text and formats the 32-byte digest as 64 lowercase hex
        /// characters. {0:x2} pads each byte to two digits, so byte 10 becomes 0a, not a.
        /// </summary>
        public static string getHashSha256(string text)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(bytes);
            string hashString = string.Empty;
            foreach (byte x in hash)
            {
                hashString += String.Format("{0:x2}", x);
            }
            return hashString;
        }

        public async Task OnDataReceivedAsync(object oj)
        {
            try
            {
                // Any failure in here, such as text that is not JSON or a missing r_code or
                // eventTyp, is caught by the outer catch and ends in the Invalid Operation alert.
                // That happens even when the reply came from the version check.
                var data = JObject.Parse(oj.ToString());
                if (data["r_code"].ToString() == "0")
                {
                    if (data["eventTyp"].ToString() == "GET_VERSION1")
                    {
                        decimal recentVersion = data["version"].ToObject<decimal>();
                        // Versions are compared as decimals. For example, a reply of 1.3 with
                        // App.app_version 1.2 shows the prompt.
                        if (recentVersion > App.app_version)
                        {
                            // OK returns true and ends the app's process. LATER returns false and
                            // lets the app go on running.
                            if (await DisplayAlert("UPDATE AVAILABLE", "Please update your app to continue using !!", "OK", "LATER"))
                            {
                                switch (Device.RuntimePlatform)
                                {
                                    case Device.Android:
                                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                                        break;
                                }
                            }
                        }
                    }
                    else if (data["eventTyp"].ToString() == "GETPDF")
                    {
                        HandlePdf(data["pdf"].ToString(), data["filename"].ToString());
                    }
                    else if (data["eventTyp"].ToString() == "LOGIN")
                    {
                        // Login id and password are read again from the entry fields when the
                        // reply arrives, and the password is hashed the same way as when it was
                        // sent.
                        App.loginid = txtloginid.Text;
                        App.Password = getHashSha256(txtloginpassword.Text);
                        App.tid = data["tid"].ToString();
                        App.uid = data["uid"].ToString();
                        App.utyp = data["utyp"].ToString();
                        App.fullname = data["fullname"].ToString();
                        App.rankname = data["rankname"].ToString();
                        App.unitid = data["unit"].ToString();
                        // These fields are optional in the reply. A missing key (or an empty
                        // regType) is skipped; a value that can't be read throws inside this
                        // inner try, so it leaves the rest of the login flow running. Because the
                        // three reads share one try, a failure in an earlier one also skips the
                        // later ones.
                        try
                        {
                            if (data["icno"] != null)
                            {
                                App.regtno = data["icno"].ToString();
                            }
                            if (data["regType"] != null && data["regType"].ToString() != "")
                            {
                                App.usertype = Int32.Parse(data["regType"].ToString());
                            }
                            if (data["mobileno"] != null)
                            {
                                App.mobileno = data["mobileno"].ToString();

                            }
                        }
                        catch (Exception ex)
                        {

                        }

                        DateTime today = DateTime.Today;

                        // A missing or unparsable registerDate throws here. The outer catch then
                        // hides the progress overlay and shows the invalid-operation alert.
                        DateTime abc = DateTime.Parse(data["registerDate"].ToString());

                        // Today is taken at midnight and the fraction is cut off. A registerDate
                        // of 10:00 yesterday gives about 0.58 days, which becomes 0. A date in the
                        // future gives a negative count, so it is never treated as expired.
                        int noOfDaysPast = (int)(today - abc).TotalDays;

                        // Allows up to 366 whole days, so a leap year still counts as one year. A
                        // count of 367 takes the expiry branch.
                        if (noOfDaysPast > 366)
                        {

                            DisplayAlert("REGISTRATION EXPIRED", "As per the instruction, every user needs to register every year. Thus, you need register again in order to use QUARENEX App.", "OK");
                            Navigation.PushAsync(new Login());
                        }
                        else if (data["is_def_password"].ToString() == "1")
                        {
                            // A missing is_def_password key throws before this point and ends in
                            // the outer catch. When the flag is 1, the default password is stored
                            // on App for ChangePassword, which gets the argument 1.
                            App.def_password = data["def_password"].ToString();
                            Navigation.PushAsync(new ChangePassword(1));
                        }
                        else
                        {
                            Navigation.PushAsync(new Dashboard());
                        }
                    }
                }
                else
                {
                    // 104 means the servers could not be reached and 101 means wrong credentials.
                    // Any other non-zero code gets the generic invalid-operation message.
                    if (data["r_code"].ToString() == "104")
                    {
                        hideProgress();
                        DisplayAlert("Cannot reach servers", "Please check internet connection and try again", "Ok");
                    }
                    else if (data["r_code"].ToString() == "101")
                    {
                        hideProgress();
                        DisplayAlert("Wrong Credentials", "Please check your credentials and try again", "Ok");
                    }
                    else
                    {
                        hideProgress();
                        DisplayAlert("Invalid Operation", "Please Enter a Valid User Name & Password", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Hiding the overlay here matters: without it, a failed reply would leave
                // stackMain disabled and the page could not be used.
                hideProgress();
                DisplayAlert("Invalid Operation", "Please Enter a Valid User Name & Password", "Ok");
            }
        }

        /// <summary>
        /// Hides the progress.
        /// </summary>
        public void hideProgress()
        {
            // The chained assignment hides both the overlay and its background.
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;

            ToProgressBar.IsRunning = false;
        }

        /// <summary>
        /// Shows the progress.
        /// </summary>
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;

            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }

        /// <summary>
        /// Deletes depth-first. Attributes are reset to Normal so read-only entries can be removed.
        /// Files go first, then each subfolder by recursion, then the folder itself.
        /// Directory.Delete with false throws if anything is still left inside, so that last step
        /// depends on the loops before it.
        /// </summary>
        public void DeleteDirectory(string targetDir)
        {
            File.SetAttributes(targetDir, FileAttributes.Normal);
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(targetDir, false);
        }


        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            var selectedOption = picker.SelectedItem;
            // Picker labels map to App.type: SERVING OFFICER is 3, SERVING JCO/OR is 1, and any
            // other selection is 2. OnLogin checks this value against -1.
            if (selectedOption.ToString() == "SERVING OFFICER")
            {
                App.type = 3;
            }
            else if (selectedOption.ToString() == "SERVING JCO/OR")
            {
                App.type = 1;
            }
            else
            {
                App.type = 2;
            }
        }

        /// <summary>
        /// On hide Unhide password button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void onHideUnhide(object sender, EventArgs e)
        {
            // The icon changes with the mask state. show.png is shown while the text is masked,
            // which matches the image set in the constructor.
            if (txtloginpassword.IsPassword == true)
            {
                txtloginpassword.IsPassword = false;
                pImage.Source = "hide.png";
            }
            else
            {
                txtloginpassword.IsPassword = true;
                pImage.Source = "show.png";
            }
        }

        /// <summary>
        /// Handles the pdf.
        /// </summary>
        /// <param name="pdf">The pdf.</param>
        /// <param name="filename">The filename.</param>
        private async void HandlePdf(string pdf, string filename)
        {
            // The overlay is hidden first, before the sheet appears. It was shown when the PDF was
            // requested, and it disables stackMain.
            hideProgress();
            string extension = "pdf";
            // The base64 payload is decoded into memory. The stream is then handed to the App file
            // helper of the chosen action.
            byte[] bytes = System.Convert.FromBase64String(pdf);
            Stream pdfstream = new MemoryStream(bytes);
            string action = await DisplayActionSheet("FILE IS READY", "Cancel", null, "Download");
            if (action == "View")
            {
                var res = App.ViewFileFromDB(pdfstream, filename, extension);
                if (res == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(res);
                }
            }
            else if (action == "Download")
            {
                // The overlay covers the save. It is hidden again after either alert, so an error
                // result does not leave the page disabled.
                showProgress();
                var res = App.DownloadFileFromDB(pdfstream, filename, extension);
                // The helpers signal failure with the string error. Any other value is the result:
                // in the View branch it is passed to OpenFile as the file to open.
                if (res == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");

                }
                else
                {
                    await DisplayAlert("Downloaded", "File has been downloaded successfully.\nPlease go to Internal Storage -> GALVAVEL -> Documents folder to view it.", "OK");

                }
                hideProgress();
            }

        }
    }
}

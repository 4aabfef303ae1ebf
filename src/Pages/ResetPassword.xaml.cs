/*
 * Runs a three-step password reset: the user ID is sent, then an OTP, then a new password, and
 * each step's handler checks its input, shows the progress overlay and posts a JSON request with
 * srvcID "F100" and its own eventTyp through RestService.CallService. The constructor stores the
 * page in App.ActiveMainLayoutResetPassword, and OnDataReceived reads each reply by its eventTyp,
 * hides the overlay and swaps which step's stack is visible. The first step writes the user ID and
 * type into App.regtno and App.usertype, and the later steps read them back from there, so the
 * steps have to run in order. The new password is sent as a lowercase hex SHA-256 digest, never as
 * plain text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using LormeLin.Data;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        /// <summary>
        /// Stays 0 until the picker fires, so submitting without picking a type sends usertype "0".
        /// </summary>
        int userType;

        public ResetPassword()
        {
            InitializeComponent();
            // A later instance of this page replaces the one stored here.
            App.ActiveMainLayoutResetPassword = this;
            // Only the request stack, as the XAML sets it, is left showing, so the page opens on
            // the user-ID step.
            stackChange.IsVisible = stackOTP.IsVisible = false;
            // Both icons start as "show.png" to match the masked entries, and the hide/unhide
            // handlers flip them.
            pImage1.Source = pImage2.Source = "show.png";
        }
        /// <summary>
        /// Handles every back-end reply for this page; the "eventTyp" field selects which step the
        /// reply belongs to. A reply missing an expected field throws and gets the failed-call alert,
        /// with the progress overlay already hidden.
        /// </summary>
        public void OnDataReceived(object oj)
        {
            try
            {

                // The overlay is hidden before parsing, so even a malformed reply that lands in
                // the catch leaves stackMain usable again.
                hideProgress();
                var result = JObject.Parse(oj.ToString());
                if (result["eventTyp"].ToString() == "RESETPASSWORDREQUEST")
                {
                    if (result["r_code"].ToString() == "0")
                    {
                        stackRequest.IsVisible = stackChange.IsVisible = false;
                        stackOTP.IsVisible = true;
                    }
                    else
                    {
                        DisplayAlert("ERROR", result["r_message"].ToString(), "OK");
                    }
                }
                else if (result["eventTyp"].ToString() == "RESETPASSWORDOTP")
                {
                    if (result["r_code"].ToString() == "0")
                    {
                        stackRequest.IsVisible = stackOTP.IsVisible = false;
                        stackChange.IsVisible = true;
                    }
                    else
                    {
                        // Unlike the request step, which reads r_message, this step takes its
                        // error text from r_data.
                        DisplayAlert("ERROR", result["r_data"].ToString(), "OK");
                    }
                }
                else if (result["eventTyp"].ToString() == "RESETPASSWORD")
                {
                    if (result["r_code"].ToString() == "0")
                    {
                        DisplayAlert("SUCCESSFUL", "Your Password is Reset successfully, please Login again with the NEW PASSWORD", "OK");
                        // DisplayAlert is not awaited, so the page starts popping while the
                        // success alert is still open.
                        Navigation.PopAsync();
                    }
                    else if (result["r_code"].ToString() == "101")
                    {
                        // Only code 101 carries its text, in r_response; every other nonzero code
                        // gets the fixed message below.
                        DisplayAlert("ERROR", result["r_response"].ToString(), "OK");
                    }
                    else
                    {
                        DisplayAlert("ERROR", "Due to some technical error, could not Reset your password, please try again !!", "OK");
                    }
                }
                else
                {
                    // An eventTyp this page does not know gets the same alert as a reply that
                    // could not be read.
                    DisplayAlert("Error", "Failed to connect to network. Please try again", "Try Again");
                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Failed to connect to network. Please try again", "Try Again");
            }
        }

        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            // Re-enabling stackMain lets the user act again; showProgress disables it so no second
            // request can be sent while one is pending.
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            // Only showProgress sets this text; hideProgress leaves it unchanged.
            lblLoad.Text = "Loading...";
        }

        private void OnSubmit(object sender, EventArgs e)
        {
            // Null and empty are refused, but whitespace-only IDs pass and are sent.
            if (txtuserid.Text != "" && txtuserid.Text != null)
            {
                showProgress();
                dynamic request = new JObject();
                request["srvcID"] = "F100";
                request["eventTyp"] = "RESETPASSWORDREQUEST";
                // The chained assignment keeps the ID in App.regtno, and the OTP and change steps
                // later send it as "icno".
                request["userid"] = App.regtno = txtuserid.Text;
                request["usertype"] = userType.ToString();
                // Saved for the change step, which sends App.usertype instead of reading the field
                // again.
                App.usertype = userType;
                RestService rs = new RestService();
                // All three steps use the same service name; only eventTyp tells the back end
                // which step it is.
                rs.CallService("RESETPASSWORD", request);
            }
            else
            {
                DisplayAlert("User ID", "Username cannot be empty", "Okay");
            }
        }

        private void OnSubmitOTP(object sender, EventArgs e)
        {
            if (txtOTP.Text != "" && txtOTP.Text != null)
            {
                showProgress();
                dynamic request = new JObject();
                request["srvcID"] = "F100";
                request["eventTyp"] = "RESETPASSWORDOTP";
                request["otp"] = txtOTP.Text;
                // This is the ID kept by OnSubmit, so this step relies on OnSubmit having run
                // first.
                request["icno"] = App.regtno;
                RestService rs = new RestService();
                rs.CallService("RESETPASSWORD", request);
            }
            else
            {
                DisplayAlert("OTP", "OTP cannot be empty", "Okay");
            }
        }



        /// <summary>
        /// Scores 0–5: one point each for length ≥5, length ≥12, any digit, both a lower- and
        /// upper-case letter, and one listed symbol. Under 4 characters returns early, so "Ab1"
        /// scores only 1. "Abcde1!" scores 4 (length 5, digit, mixed case, symbol); "abcde1!"
        /// scores 3 and is refused.
        /// </summary>
        private static int CheckingPasswordStrength(string password)
        {
            int score = 0;

            //if blank 
            if (password.Length < 1)
                return 0;
            // Lengths 1 to 3 return a fixed 1 before any character checks run.
            if (password.Length < 4)
                return 1;

            // A length of exactly 4 falls through here and earns no length point, so it can reach
            // at most 3.
            if (password.Length >= 5) score++;
            if (password.Length >= 12) score++;
            // One digit anywhere is enough; the optional decimal group cannot change whether there
            // is a match.
            if (Regex.IsMatch(password, @"[0-9]+(\.[0-9][0-9]?)?", RegexOptions.ECMAScript)) score++;
            // The two lookaheads require a lower-case and an upper-case letter somewhere in the
            // string, in any order.
            if (Regex.IsMatch(password, @"^(?=.*[a-z])(?=.*[A-Z]).+$", RegexOptions.ECMAScript)) score++;
            // Any one of the listed characters earns the point, comma included, because the commas
            // are themselves members of the class.
            if (Regex.IsMatch(password, @"[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)]", RegexOptions.ECMAScript)) score++;

            return score;
        }

        private void OnSubmitChange(object sender, EventArgs e)
        {
            if (txtNewPassword.Text != null && txtNewPassword.Text != "" &&
                txtCPassword.Text != null && txtCPassword.Text != "")
            {
                if (txtNewPassword.Text == txtCPassword.Text)
                {
                    // From 12 characters on the length earns a fifth point, so a score of 5 is
                    // asked there; both ways every kind of character the alert names is needed.
                    if (CheckingPasswordStrength(txtNewPassword.Text) >= (txtNewPassword.Text.Length >= 12 ? 5 : 4))
                    {
                        showProgress();
                        dynamic request = new JObject();
                        request["srvcID"] = "F100";
                        request["eventTyp"] = "RESETPASSWORD";
                        request["icno"] = App.regtno;
                        request["tid"] = App.tid;
                        request["uid"] = App.uid;
                        request["usertype"] = App.usertype.ToString();
                        // Only the hash of the new password is sent; the confirmation field is
                        // used for the comparison above and nothing more.
                        request["newpassword"] = getHashSha256(txtNewPassword.Text);
                        RestService rs = new RestService();
                        rs.CallService("RESETPASSWORD", request);
                    }
                    else
                    {
                        DisplayAlert("Error", "Password must be at least 5 characters long and must contain at least one small letter, one capital letter, a number and a special character.", "Ok");
                        return;
                    }
                }
                else
                {
                    DisplayAlert("Password Mismatch", "Please check your password and enter again", "Okay");
                }
            }
            else
            {
                DisplayAlert("Password Empty", "password fields cannot be empty", "Okay");
            }
        }
        public void onHideUnhide1(object sender, EventArgs e)
        {
            // The icon shows the action a tap will take: "hide.png" while the text is visible,
            // "show.png" while it is masked.
            if (txtNewPassword.IsPassword)
            {
                txtNewPassword.IsPassword = false;
                pImage1.Source = "hide.png";
            }
            else
            {
                txtNewPassword.IsPassword = true;
                pImage1.Source = "show.png";
            }
        }
        public void onHideUnhide2(object sender, EventArgs e)
        {
            // Same toggle as onHideUnhide1, applied to the confirmation entry and its own icon.
            if (txtCPassword.IsPassword)
            {
                txtCPassword.IsPassword = false;
                pImage2.Source = "hide.png";

            }
            else
            {
                txtCPassword.IsPassword = true;
                pImage2.Source = "show.png";
            }
        }
        public static string getHashSha256(string text)
        {
            // UTF-8 encoding means a non-ASCII character feeds its multi-byte form into the hash.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(bytes);
            string hashString = string.Empty;
            foreach (byte x in hash)
            {
                // "x2" writes every byte as two lowercase hex digits, so byte 10 becomes "0a" and
                // the 32-byte digest becomes 64 characters.
                hashString += String.Format("{0:x2}", x);
            }
            return hashString;

        }

        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            var selectedResults = picker.SelectedItem;

            // Matches the exact item text: "SERVING OFFICER" gives 3, "SERVING JCO/OR" gives 1,
            // and any other item gives 2.
            if (selectedResults.ToString() == "SERVING OFFICER")
            {
                userType = 3;
            }
            else if (selectedResults.ToString() == "SERVING JCO/OR")
            {
                userType = 1;
            }
            else
            {
                userType = 2;
            }

        }
    }
}

/*
 * Runs a password-change screen in two modes: mode 1 pairs a default password with a chosen
 * security question, while any other mode checks the old password and the stored security answer.
 * The constructor sends a request for either the question list or the user's stored question and
 * answer. OnDataReceived then fills the picker, or the label and the answer field, from the reply.
 * OnSubmit validates the form step by step and, if every check passes, sends a SHA-256 hex hash of
 * the new password with the user identifiers held by App. The progress overlay is shown before
 * each request and hidden when a reply arrives or a validation step fails.
 */
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPage
    {
        /// <summary>
        /// Chosen by the caller; 1 selects the first-time flow, and BackButtonPressed treats 0
        /// differently from every other value.
        /// </summary>
        int mode;
        /// <summary>
        /// Stored security answer, filled only from a GET_SECURITY_ANSWER reply; while it is null,
        /// any typed answer fails the comparison in OnSubmit.
        /// </summary>
        string answer;
        /// <summary>
        /// Lets the instructions alert open only on the first focus of the new password field;
        /// onFocused clears it for the rest of the page's life.
        /// </summary>
        bool flag = true;
        public ChangePassword(int mode)
        {
            InitializeComponent();
            App.ActiveMainLayoutCP = this;
            
            pImage1.Source = pImage2.Source= "show.png";
            // The overlay stays up until OnDataReceived hides it, so the form is disabled while
            // the question data loads.
            showProgress();
            this.mode = mode;
            // Any mode other than 1 shows the stored question as a label instead of the picker and
            // fetches the answer to check against.
            if (mode != 1)
            {
                lbloldpassword.Text = "Old Password";
                secutiryQuestion.IsVisible = false;
                lblsecurityquestion.IsVisible = true;
                getAnswer();

            }
            else
            {
                populateQuestions();
                secutiryQuestion.IsVisible = true;
                lblsecurityquestion.IsVisible = false;
            }
            txtInstruactions.Text = "Password must contain at least: \n1. One capital letter (A,B,C,D,...)\n2. One small letter(a,b,c,d,...)\n3. One special character(!@#$%...)\n4. One digit(1,2,3,4...)\n5. must be at least 8 characters long";
            txtnewpassword.Focused += onFocused;
        }
        public void onFocused(object sender, FocusEventArgs et)
        {
            if (flag)
            {
                // Shows the instructions alert over its own backdrop; onOKay and the mode 0 back
                // press close both.
                ForALert.IsVisible = ForProgressBackground1.IsVisible = true;

            }
            flag = false;
        }
        public void onOKay(object sender, EventArgs e)
        {
            ForALert.IsVisible= ForProgressBackground1.IsVisible = false;
        }
        /// <summary>
        /// Toggles masking of the new password and swaps the eye icon to match; onHideUnhide2 does
        /// the same for the confirm field.
        /// </summary>
        public void onHideUnhide1(object sender,EventArgs e)
        {
            if (txtnewpassword.IsPassword == true)
            {
                txtnewpassword.IsPassword = false;
                pImage1.Source = "hide.png";
            }
            else
            {
                txtnewpassword.IsPassword = true;
                pImage1.Source = "show.png";
            }
        }
        public void onHideUnhide2(object sender, EventArgs e)
        {
            if (txtcpassword.IsPassword == true)
            {
                txtcpassword.IsPassword = false;
                pImage2.Source = "hide.png";
            }
            else
            {
                txtcpassword.IsPassword = true;
                pImage2.Source = "show.png";
            }
        }
        /// <summary>
        /// Requests the question list for the picker; the reply is handled in OnDataReceived under
        /// the same event type.
        /// </summary>
        public void populateQuestions()
        {
            JObject jobject = new JObject();
            jobject["srvcID"] = "F200";
            jobject["eventTyp"] = "LOAD_SECURITY_QUESTIONS";
            RestService restService = new RestService();
            restService.CallService("ChangePassword",jobject);
        }
        /// <summary>
        /// Requests the current user's stored question and answer, keyed by App.regtno.
        /// </summary>
        public void getAnswer()
        {
            JObject jobject = new JObject();
            jobject["srvcID"] = "F200";
            jobject["eventTyp"] = "GET_SECURITY_ANSWER";
            jobject["icno"] = App.regtno;
            RestService restService = new RestService();
            restService.CallService("ChangePassword", jobject);
        }

        public void OnSubmit(object sender, EventArgs e)
        {
            showProgress();
            // Every field, including the old password and the answer, is required in both modes.
            // The checks after this run in order and stop at the first failure, each hiding the
            // overlay before its alert.
            if (txtcpassword.Text != null && txtcpassword.Text != "" && txtnewpassword.Text != null && txtnewpassword.Text != "" && txtoldpassword.Text != null && txtoldpassword.Text != "" && txtscqAnswer.Text != null && txtscqAnswer.Text != "" && txtuserid.Text != null && txtuserid.Text != "")
            {
                // The user id may be either the registration number or the mobile number held by
                // App.
                if (txtuserid.Text == App.regtno || txtuserid.Text == App.mobileno)
                {
                    // Needs every strength rule. Below 12 characters the top score is 4, and from
                    // 12 on the length bonus raises both the top score and the bar to 5. For
                    // example "Abcdef1!" scores 4 and passes, while the 12-character
                    // "Abcdefghijk1" scores 4 against a bar of 5 and fails for lacking a special
                    // character. The explicit length check rejects 5 to 7 character passwords that
                    // would otherwise reach 4.
                    if (CheckingPasswordStrength(txtnewpassword.Text) >= (txtnewpassword.Text.Length >= 12 ? 5 : 4) && txtnewpassword.Text.Length >= 8)
                    {
                        if (txtcpassword.Text == txtnewpassword.Text)
                        {
                            if (mode == 1)
                            {
                                // In the first-time flow the old password box holds the default
                                // password, compared as a hash against App.def_password.
                                if (getHashSha256(txtoldpassword.Text) == App.def_password)
                                {

                                    SecurityQuestion sq = (SecurityQuestion)secutiryQuestion.SelectedItem;
                                    if (sq != null)
                                    {
                                        JObject jobject = new JObject();
                                        jobject["srvcID"] = "F100";
                                        jobject["eventTyp"] = "CHANGE_PASSWORD_FIRST";
                                        jobject["answer"] = txtscqAnswer.Text;
                                        jobject["sq_id"] = sq.sq_id;
                                        jobject["icno"] = App.regtno;
                                        jobject["mobileno"] = App.mobileno;
                                        jobject["tid"] = App.tid;
                                        jobject["uid"] = App.uid;
                                        jobject["regType"] = App.usertype;
                                        // Only the hash of the new password is sent, and the
                                        // overlay stays up until the reply arrives.
                                        jobject["newpassword"] = getHashSha256(txtnewpassword.Text);
                                        RestService restService = new RestService();
                                        restService.CallService("ChangePassword", jobject);
                                    }
                                    else
                                    {
                                        hideProgress();
                                        DisplayAlert("Security Question", "Please select a security question.", "Ok");

                                    }

                                }
                                else
                                {
                                    hideProgress();
                                    DisplayAlert("Wrong Input", "Please enter the correct default password.", "Ok");
                                }
                            }
                            else
                            {
                                // Other modes compare the hash of the old password with
                                // App.Password.
                                if (getHashSha256(txtoldpassword.Text) == App.Password)
                                {
                                    // Case-insensitive match against the answer loaded at
                                    // construction; a null answer never matches a non-empty input.
                                    if(txtscqAnswer.Text.ToUpper()== answer?.ToUpper() )
                                    {
                                        JObject jobject = new JObject();
                                        jobject["srvcID"] = "F100";
                                        jobject["eventTyp"] = "CHANGE_PASSWORD_NEW";
                                        jobject["icno"] = App.regtno;
                                        jobject["mobileno"] = App.mobileno;
                                        jobject["tid"] = App.tid;
                                        jobject["uid"] = App.uid;
                                        jobject["regType"] = App.usertype;
                                        jobject["newpassword"] = getHashSha256(txtnewpassword.Text);
                                        RestService restService = new RestService();
                                        restService.CallService("ChangePassword", jobject);
                                    }
                                    else
                                    {
                                        hideProgress();
                                        DisplayAlert("Security Answer", "Security answer does not match with old record", "Ok");

                                    }

                                }
                                else
                                {
                                    hideProgress();
                                    DisplayAlert("Wrong Input", "Please enter the correct old password.", "Ok");
                                }
                            }

                        }
                        else
                        {
                            hideProgress();
                            DisplayAlert("Password Mismatch", "Please check and try again.", "Ok");

                        }

                    }
                    else
                    {
                        hideProgress();
                        DisplayAlert("Error", "Password must be at least 8 characters long and must contain at least one small letter, one capital letter, a number and a special character. ", "Ok");
                    }
                }
                else
                {
                    hideProgress();
                    DisplayAlert("Wrong UserId", "Please enter the correct Mobile Number/Regimental Number.", "Ok");
                }
            }
            else
            {
                hideProgress();
                DisplayAlert("Invalid Operation", "Please enter all inputs.", "Ok");
            }
        }


        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes as 64 lowercase hex characters, two per byte, so
        /// byte 0x0A becomes "0a". Encoding.GetBytes throws on a null string, but OnSubmit only
        /// calls this on fields it has checked are non-empty.
        /// </summary>
        public static string getHashSha256(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(bytes);
            string hashString = string.Empty;
            foreach (byte x in hash)
            {
                hashString += String.Format("{0:x2}", x);
            }
            return hashString;
        }
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                // Any missing key or malformed row throws here or below and falls to the catch.
                // That catch shows the same connection message as a nonzero r_code.
                JObject reply = JObject.Parse(oj.ToString());
                // A reply with r_code "0" but an unrecognized eventTyp is ignored, leaving the
                // page as it is.
                if (reply["r_code"].ToString() == "0")
                {
                    if (reply["eventTyp"].ToString() == "LOAD_SECURITY_QUESTIONS")
                    {
                        List<SecurityQuestion> list = new List<SecurityQuestion>();
                        // Each row of r_data.data_0 is read as a question id and question text,
                        // and the id must parse as an int.
                        for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                        {
                            list.Add(new SecurityQuestion
                            {
                                sq_id = int.Parse(reply["r_data"]["data_0"][i][0].ToString()),
                                sq_details = reply["r_data"]["data_0"][i][1].ToString()
                            });
                        }
                        secutiryQuestion.ItemsSource = list;

                    }
                    else if (reply["eventTyp"].ToString() == "CHANGE_PASSWORD_FIRST" || reply["eventTyp"].ToString() == "CHANGE_PASSWORD_NEW")
                    {
                        DisplayAlert("Success", reply["r_response"].ToString(), "OK");
                        // Both change types end by replacing the whole navigation stack with the
                        // login page.
                        Application.Current.MainPage = new NavigationPage(new Login());

                    }
                    else if (reply["eventTyp"].ToString() == "GET_SECURITY_ANSWER")
                    {
                        // Only the first row is used: column 0 is the question text and column 1
                        // the stored answer.
                        lblsecurityquestion.Text = "Q. "+reply["r_data"]["data_0"][0][0].ToString();
                        answer = reply["r_data"]["data_0"][0][1].ToString();

                    }
                }
                else
                {
                    hideProgress();
                    DisplayAlert("Error", "Please make sure you have working internet connection.", "Ok");
                }
            }
            catch (Exception)
            {
                hideProgress();
                DisplayAlert("Error", "Please make sure you have working internet connection.", "Ok");
            }
        }

        /// <summary>
        /// Returning true stops the default back navigation. BackButtonPressed decides instead and
        /// is not awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            return true;
        }

        public async System.Threading.Tasks.Task BackButtonPressed()
        {
            // In mode 0 the first back press only closes an open instructions alert, and otherwise
            // back goes to the dashboard. Every other mode, including the first-time flow, returns
            // to login.
            if (mode == 0)
            {
                if (ForALert.IsVisible == true)
                {
                    ForALert.IsVisible = ForProgressBackground1.IsVisible = false;
                    return;
                }
                else
                    Application.Current.MainPage = new NavigationPage(new Dashboard());
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new Login());
            }
        }
        /// <summary>
        /// Hides the overlay and re-enables the form; showProgress and showDownloadProgress reverse
        /// this and differ only in the label text.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Downloading...";
        }

        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }



        /// <summary>
        /// Scores 0 to 5, with one point each for length at least 5, length at least 12, any digit,
        /// both a lower and an upper case letter, and any of the listed special characters. Strings
        /// shorter than 4 return early with 0 or 1, and length 4 gets no length point. OnSubmit
        /// compares the score against its own bar.
        /// </summary>
        private static int CheckingPasswordStrength(String password)
        {
            int validConditions = 0;

            if (password.Length < 1)
                return 0;
            else if (password.Length < 4)
                return 1;

            if (password.Length >= 5)
                validConditions++;
            if (password.Length >= 12)
                validConditions++;
            // The optional decimal part does not change the result, so any single digit matches.
            if (Regex.IsMatch(password, @"[0-9]+(\.[0-9][0-9]?)?", RegexOptions.ECMAScript))
                validConditions++;
            if (Regex.IsMatch(password, @"^(?=.*[a-z])(?=.*[A-Z]).+$", RegexOptions.ECMAScript))
                validConditions++;
            if (Regex.IsMatch(password, @"[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)]", RegexOptions.ECMAScript))
                validConditions++;
            return validConditions;


        }
    }
}

/*
 * Handles the registration page's service replies and decides which parts of the page are visible.
 * OnDataReceivedR parses a JSON reply, checks r_code, then branches on eventTyp: it moves to OTP
 * verification, confirms a resend, closes the page after verification, or fills the unit picker
 * and shows the ex-servicemen form. showProgress and hideProgress toggle a shared overlay and lock
 * or unlock stackMain. OnResend shows that overlay before it sends a request. The click, focus and
 * picker handlers set servingType, flag and relation, and OnResend sends servingType as
 * registerType.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    public partial class Register : ContentPage
    {
        public void OnDataReceivedR(object oj)
        {
            // The overlay is cleared before parsing so the page is usable again even when the
            // reply cannot be read.
            hideProgress();
            try
            {
                var _data = JObject.Parse(oj.ToString());
                // Only r_code "0" counts as success. "104" gets a generic message, and any other
                // code shows the server's r_msg. A missing key makes ToString throw, and the catch
                // turns that into the generic alert.
                if (_data["r_code"].ToString() == "0")
                {
                    if (_data["eventTyp"].ToString() == "REGISTER"
                        || _data["eventTyp"].ToString() == "REGISTERX"
                        || _data["eventTyp"].ToString() == "REGISTERO")
                    {
                        // The entered IC number, mobile number and name are kept on App. The form
                        // is then hidden, leaving only the verify panel panVerify visible.
                        App.regtno = txticno.Text;
                        App.mobileno = txtmobileno.Text;
                        App.lastname = txtname.Text;
                        hideProgress();
                        stackChoice.IsVisible = btnBackLogin.IsVisible = registerLayout.IsVisible = captchaLayout.IsVisible = stackButtons.IsVisible = false;
                        panVerify.IsVisible = true;
                    }
                    else if (_data["eventTyp"].ToString() == "RESEND_OTP")
                    {
                        DisplayAlert("OTP RESENT", "A new One Time Password (OTP) is sent to your Mobile Number, please use that to verify your Moilbe Number !!", "OK");
                    }
                    else if (_data["eventTyp"].ToString() == "VERIFY_OTP")
                    {
                        DisplayAlert("MOBILE NUMBER VERIFIED", _data["r_data"].ToString(), "OK");
                        // The page is popped straight after the alert is requested, because
                        // DisplayAlert is not awaited here.
                        Navigation.PopAsync();
                    }
                    else if (_data["eventTyp"].ToString() == "GET_UNIT_LIST")
                    {
                        // Each row of data_0 is an array read by position, with [0] as the id and
                        // [1] as the name. A row ["7","Unit A"] becomes uid "7" and unitName "Unit
                        // A". Rows are appended to whatever unitLists already holds.
                        for (int j = 0; j < _data["r_data"]["data_0"].Count(); j++)
                        {
                            unitLists.Add(new UnitList()
                            {
                                uid = _data["r_data"]["data_0"][j][0].ToString(),
                                unitName = _data["r_data"]["data_0"][j][1].ToString()
                            });
                        }
                        pickerUnit.ItemsSource = unitLists;
                        // servingType 2 marks the ex-servicemen path, and OnResend sends it as
                        // registerType.
                        servingType = 2;
                        lbl_usertype.Text = "ALL RANKS EX-SERVICEMEN";
                        stackChoice.IsVisible = false;
                        dor.IsVisible = labelULS.IsVisible = pickerUnit.IsVisible = labelNOK.IsVisible = txtNOK.IsVisible = labelRelation.IsVisible = pickerRelation.IsVisible = labeldor.IsVisible = true;
                        stackButtons.IsVisible = btnBackLogin.IsVisible = registerLayout.IsVisible = captchaLayout.IsVisible = true;
                    }
                }
                else if (_data["r_code"].ToString() == "104")
                {
                    DisplayAlert("ERROR", "Some error occured, please try again.", "OK");
                }
                else
                {
                    DisplayAlert("ERROR", _data["r_msg"].ToString(), "OK");
                }
            }
            catch (Exception)
            {
                DisplayAlert("ERROR", "Some error occured, please try again.", "OK");
            }
        }

        /// <summary>
        /// Reverses showProgress: it hides the overlay and its background, re-enables stackMain and
        /// stops the spinner.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
        }

        void OnResend(object sender, EventArgs e)
        {
            // The old OTP is cleared so the user enters the newly sent one.
            txtotp.Text = "";
            lblProgress.Text = "Re-sending...";
            showProgress();
            dynamic _data = new JObject();
            _data["srvcID"] = "F000";
            _data["eventTyp"] = "RESEND_OTP";
            _data["icno"] = txticno.Text;
            _data["mobileno"] = txtmobileno.Text;
            _data["lastname"] = txtname.Text;
            _data["pan"] = txtpan.Text;
            _data["email"] = txtemail.Text;
            // Invariant culture keeps the date in one form, for example "1990-03-02", whatever the
            // device locale.
            _data["dob"] = dob.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            _data["registerType"] = servingType;

            RestService rService = new RestService();
            rService.CallService("Register", _data);
        }

        void OnClickAR(object sender, EventArgs e)
        {
            // servingType 3 is the serving-officer registration type, sent later as registerType.
            servingType = 3;
            lbl_usertype.Text = "SERVING OFFICER";
            stackChoice.IsVisible = false;
            registerLayout.IsVisible = captchaLayout.IsVisible = stackButtons.IsVisible = btnBackLogin.IsVisible = true;
        }

        public void onFocusedNOK(Object sender, FocusEventArgs et)
        {
            // flag becomes 1 after the first focus, so the NOK notice appears only the first time
            // the field gains focus.
            if (flag == 0)
            {
                ForALertNOK.IsVisible = ForProgressBackground1.IsVisible = true;
            }

            flag = 1;
        }

        public void onOKayNOK(Object sender, EventArgs e)
        {
            // Hides the NOK notice and its dimmed background. Because flag stays 1, the notice
            // does not return.
            ForALertNOK.IsVisible = ForProgressBackground1.IsVisible = false;
        }


        /// <summary>
        /// Keeps the chosen relation as the string form of the picker's selected item.
        /// </summary>
        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var selectedItem = picker.SelectedItem;
            relation = selectedItem.ToString();
        }
    }
}

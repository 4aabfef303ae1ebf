/*
 * Collects a user id, a user type chosen in a picker and problem details, sends them as a
 * REPORT_PROBLEM JSON request through RestService, and shows the outcome. OnSubmit checks the
 * fields, shows a progress overlay that disables the main stack, and starts the call.
 * OnDataReceived takes the reply, hides the overlay, and either closes the page or shows an error.
 * The constructor stores the page in App.ActiveMainLayoutReportProblem.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using LormeLin.Data;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportProblem : ContentPage
    {

        /// <summary>
        /// Stays 0 until the picker reports a selection, and OnSubmit sends nothing while it is 0.
        /// </summary>
        int userType;
        public ReportProblem()
        {
            InitializeComponent();
            App.ActiveMainLayoutReportProblem = this;

        }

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
            lblLoad.Text = "Loading...";
        }

        private void OnSubmit(object sender, EventArgs e)
        {

            // Empty and null text are both rejected, so any blank field or a missing picker choice
            // leads to the alert.
            if(txtuserid.Text != "" && txtdetails.Text != "" && userType != 0 && txtuserid.Text != null && txtdetails.Text != null && userType != 0)
            {

                showProgress();
                dynamic request = new JObject();
                request["srvcID"] = "F100";
                request["eventTyp"] = "REPORT_PROBLEM";
                request["userid"] = txtuserid.Text;
                request["usertype"] = userType.ToString();
                request["details"] = txtdetails.Text;
                RestService restService = new RestService();
                restService.CallService("REPORT_PROBLEM", request);
            }
            else
            {
                DisplayAlert("MISSING DETAILS", "Please provide details in all the fields !!", "OK");
            }
        }

        public void OnDataReceived(object oj)
        {
            try
            {
                // The overlay is hidden before parsing, so it is cleared even when the reply
                // cannot be parsed.
                hideProgress();

                JObject jObject_RES = JObject.Parse(oj.ToString());

                if (jObject_RES["eventTyp"].ToString() == "REPORT_PROBLEM")
                {
                    // An r_code of "0" counts as success, and the page is popped. Any other code
                    // shows the server's r_message.
                    if (jObject_RES["r_code"].ToString() == "0")
                    {
                        stackRequest.IsVisible = false;
                        DisplayAlert("ALERT", "Your authority is informed about your problem.", "OK");
                        Navigation.PopAsync();
                    }
                    else
                    {
                        DisplayAlert("ERROR", jObject_RES["r_message"].ToString(), "OK");
                    }
                }
                else
                {
                    // A reply tagged with a different event type gets the same alert as a failed
                    // call.
                    DisplayAlert("ERROR", "Failed to connect to network. Please try again", "OK");
                }
            }
            catch (Exception)
            {
                // A malformed reply or a missing field gets the failed-call alert; the overlay is already
                // hidden.
                DisplayAlert("ERROR", "Failed to connect to network. Please try again", "OK");
                return;
            }
        }
        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            var value = picker.SelectedItem;
            // Maps the chosen text to a code: "SERVING OFFICER" gives 3, "SERVING JCO/OR" gives 1,
            // and any other item gives 2.
            if(value.ToString() == "SERVING OFFICER")
            {
                userType = 3;
            }
            else if(value.ToString() == "SERVING JCO/OR")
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

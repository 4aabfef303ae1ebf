/*
 * Lets a user request a password reset by user ID and shows the outcome. OnSubmit validates the
 * field, shows a progress overlay and sends a JSON request through RestService. OnDataReceived
 * then clears the overlay, parses the reply and either returns to the previous page or shows an
 * error. The page stores itself in App.ActiveMainLayoutForgotPassword so code outside it can reach
 * this instance.
 */
using LormeLin.Data;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {

        public ForgotPassword()
        {
            InitializeComponent();
            App.ActiveMainLayoutForgotPassword = this;
        }

        public void hideProgress()
        {
            // Clears the overlay and re-enables stackMain, the reverse of showProgress, which
            // disables it so the form can't be resubmitted while waiting.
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

        void OnSubmit(object sender, EventArgs e)
        {
            // Null and empty both count as missing; whitespace-only text passes.
            if (txtuserid.Text != "" && txtuserid.Text != null)
            {
                showProgress();
                dynamic request = new JObject();
                request["srvcID"] = "F100"; //Service code of the service used for forgot password
                request["eventTyp"] = "FORGOT_PASSWORD";
                // The chained assignment puts the same user ID into the request and App.regtno.
                App.regtno = request["userid"] = txtuserid.Text;
                RestService restService = new RestService();
                // Nothing in OnSubmit hides the overlay; only OnDataReceived does.
                restService.CallService("FORGOTPASSWORD", request); //Service method name
            }
            else
            {
                DisplayAlert("User ID", "Username cannot be empty", "Okay");
            }
        }

        public void OnDataReceived(object oj)
        {
            try
            {
                // Runs before parsing, so the overlay is cleared even when parsing throws.
                hideProgress();

                // Non-JSON input, or a missing eventTyp or r_code key, throws here or below and
                // falls to the catch.
                var result = JObject.Parse(oj.ToString());
                //checking service calling for forgot password
                if (result["eventTyp"].ToString() == "FORGOT_PASSWORD")
                {

                    if (result["r_code"].ToString() == "0")
                    {
                        stackRequest.IsVisible = false;
                        DisplayAlert("ALERT", "Password is sent via message on your registered mobile number.", "OK");
                        // DisplayAlert is not awaited, so the page pops without waiting for OK.
                        Navigation.PopAsync();
                    }
                    else
                    {
                        DisplayAlert("Error", result["r_message"].ToString(), "Try Again");
                    }
                }


                else
                {
                    // A reply for any other eventTyp gets the generic network message.
                    DisplayAlert("Error", "Failed to connect to network. Please try again", "Try Again");
                }

            }
            catch (Exception)
            {
                DisplayAlert("Error", "Failed to connect to network. Please try again", "Try Again");
            }
        }
    }


}

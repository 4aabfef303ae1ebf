/*
 * Shows the signed-in user's name, number and rank from App, then sends a "CRDUE" request and
 * fills in the type, duration and due date from the reply. The constructor registers the page on
 * App, sends the request and shows a loading overlay. OnDataReceived takes the reply text, hides
 * the overlay, and either fills the labels or shows an alert and leaves the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using LormeLin.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CR : ContentPage
    {
        public CR()
        {
            InitializeComponent();
            App.ActiveMainLayoutCRue = this;

            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;

            // The request body carries the service id, the event type and the user's registration
            // number.
            var jsonData = new JObject();

            jsonData["srvcID"] = "F200";
            jsonData["eventTyp"] = "CRDUE";
            jsonData["regtlno"] = App.regtno;

            RestService objService = new RestService();
            objService.CallService("CR", jsonData);
            // The overlay stays up until OnDataReceived calls hideProgress.
            showProgress();

        }

        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                var reply = JObject.Parse(oj.ToString());

                // Code "0" fills the labels, "104" means a connection failure, and any other code
                // is treated as no record; the last two pop the page.
                if (reply["r_code"].ToString() == "0")
                {

                    // Empty values show "NA"; a missing key gives null, so ToString throws and the
                    // catch below handles it.
                    if (reply["Type"].ToString() != "")
                    {
                        lblTypeOfCr.Text = reply["Type"].ToString();
                    }
                    else
                    {
                        lblTypeOfCr.Text = "NA";
                    }
                    if (reply["Duration"].ToString() != "")
                    {
                        lblDuration.Text = reply["Duration"].ToString();

                    }
                    else
                    {
                        lblDuration.Text = "NA";
                    }
                    if (reply["Due_dt"].ToString() != "")
                    {
                        lblDueDate.Text = reply["Due_dt"].ToString();

                    }
                    else
                    {
                        lblDueDate.Text = "NA";

                    }

                }
                else if (reply["r_code"].ToString() == "104")
                {
                    DisplayAlert("Connection error", "Could not connect to the server. Please check your internet and try again", "Ok");
                    // DisplayAlert is not awaited, so the page is popped while the alert is still
                    // showing.
                    Navigation.PopAsync();

                }
                else
                {
                    DisplayAlert("No Record", "No record found at the moment", "Ok");
                    Navigation.PopAsync();

                }
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Some unexpected error occured", "Ok");
                Navigation.PopAsync();

            }
        }
        public void hideProgress()
        {
            // The chained assignment hides both the overlay and its background.
            ForProgress.IsVisible =
            ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        public void showProgress()
        {
            ForProgress.IsVisible =
            ForProgressBackground.IsVisible = true;
            // Disabling stackMain blocks input while loading.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
    }
}

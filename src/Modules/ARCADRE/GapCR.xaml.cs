/*
 * Fills the header labels from values held on App, then sends a JSON request keyed by the current
 * registration number and shows a progress overlay while it waits. OnDataReceived hides that
 * overlay and parses the reply. It either fills the period and duration labels or shows an alert
 * and pops the page. showProgress and hideProgress set the same overlay controls to opposite
 * states.
 */
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GapCR : ContentPage
    {
        public GapCR()
        {
            InitializeComponent();
            // Keeps the live page instance in a static App field so other code can reach it.
            App.ActiveMainLayoutGapCr = this;
            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "GAPINCR";
            request["regtlno"] = App.regtno;
            RestService restservice = new RestService();
            restservice.CallService("GAPCR", request);
            showProgress();

        }
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                var reply = JObject.Parse(oj.ToString());

              
               
                // Only "0" fills the labels; "104" reports a connection problem, and any other
                // code reports no record.
                if (reply["r_code"].ToString() == "0")
                {
                    // Both dates must be non-empty: From_dt "01-01-2020" with To_dt "" gives "NA",
                    // not a half-filled range.
                    if (reply["From_dt"].ToString() != "" && reply["To_dt"].ToString() != "" )
                    {
                        lblFrmTo.Text = reply["From_dt"].ToString() + " - " + reply["To_dt"].ToString();
                    }
                    else
                    {
                        lblFrmTo.Text = "NA";
                    }
                    if (reply["Duration"].ToString() != "")
                    {
                        lblGap.Text = reply["Duration"].ToString();
                    }
                    else
                    {
                        lblGap.Text = "NA";
                    }

                }
                else if (reply["r_code"].ToString() == "104")
                {

                    DisplayAlert("Connection error", "Could not connect to the server. Please check your internet and try again", "Ok");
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
                // A reply that is not JSON, or one missing a read key (where the indexer yields
                // null and ToString then throws), ends up here.
                DisplayAlert("Error", "Some unexpected error occured", "Ok");
                Navigation.PopAsync();

            }
        }
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning =false;

        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            // Disabling stackMain blocks input on the main layout until hideProgress re-enables
            // it.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";

        }
    }
}

/*
 * Shows the signed-in user's posting details. The constructor fills name, number and rank from
 * App, stores this page in App.ActiveMainLayoutPost, sends a "POSTING" request built from
 * App.regtno, and covers the page with a loading overlay. OnDataReceived handles the reply: it
 * removes the overlay, then fills four labels or leaves the page. showProgress and hideProgress
 * switch the overlay views, the spinner and the main stack together.
 */
using LormeLin.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;

using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Plugin.Share;
using Plugin.Share.Abstractions;
using SkiaSharp;
using Xamarin.Forms.Internals;
using System.Runtime;

namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Posting : ContentPage
    {
        public Posting()
        {
            InitializeComponent();
            App.ActiveMainLayoutPost = this;
            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;

            dynamic jObject = new JObject();
            jObject["srvcID"] = "F200";
            jObject["eventTyp"] = "ARPOSTING";
            jObject["regtlno"] = App.regtno;

            RestService restApi = new RestService();
            // The result is delivered only through OnDataReceived.
            restApi.CallService("POSTING", jObject);

            // Runs after CallService returns, so the overlay stays up until OnDataReceived calls
            // hideProgress.
            showProgress();
        }
        public void OnDataReceived(Object oj)
        {
            // Called before parsing so the overlay is cleared on every outcome, including the
            // exception path below.
            hideProgress();
            try
            {
                JObject reply = JObject.Parse(oj.ToString());
                String rCode = reply["r_code"].ToString();

                // The code treats "0" as success and "104" as a connection failure; any other code
                // is shown as no record.
                if (rCode == "0")
                {

                    // Each field shows "NA" when its value is empty. A missing key makes the
                    // Newtonsoft indexer return null, so ToString throws and the catch block runs.
                    if (reply["present_unit"].ToString() != "")
                    {
                        lblPresent.Text = reply["present_unit"].ToString();
                    }
                    else
                    {
                        lblPresent.Text = "NA";
                    }

                    if (reply["posted_to"].ToString() != "")
                    {
                        lblPostedTo.Text = reply["posted_to"].ToString();
                    }
                    else
                    {
                        lblPostedTo.Text = "NA";
                    }

                    if (reply["report_dt"].ToString() != "")
                    {
                        lblDtOfRpt.Text = reply["report_dt"].ToString();
                    }
                    else
                    {
                        lblDtOfRpt.Text = "NA";
                    }

                    if (reply["remark"].ToString() != "")
                    {
                        lblRemarks.Text = reply["remark"].ToString();
                    }
                    else
                    {
                        lblRemarks.Text = "NA";
                    }
                }
                else if (rCode == "104")
                {
                    DisplayAlert("Connection error", "Could not connect to the server. Please check your internet and try again", "Ok");
                    // Only this page is popped here and in the no-record branch.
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
                // The catch pops twice, leaving this page and the one beneath it. DisplayAlert is
                // not awaited, so the pops start while the alert is still showing.
                Navigation.PopAsync();
                Navigation.PopAsync();
            }
        }

        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            // Re-enabling stackMain restores input that showProgress blocked.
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
    }
}

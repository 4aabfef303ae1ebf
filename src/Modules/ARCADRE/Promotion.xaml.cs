/*
 * Shows the signed-in member's promotion details. The constructor fills name, number and rank from
 * App's static fields, stores the page in App.ActiveMainLayoutProm, sends a "PROMOTION" request
 * and shows a loading overlay. OnDataReceived takes the reply, hides the overlay, and then either
 * fills the promotion labels or shows an alert and leaves the page.
 */
using System;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Promotion : ContentPage
    {
        public Promotion()
        {
            InitializeComponent();
            // Stores this instance in a static App field, so code outside the page can reach it
            // while the request is pending.
            App.ActiveMainLayoutProm = this;

            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;

            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "ARPROMOTION";
            request["regtlno"] = App.regtno;

            RestService restService = new RestService();
            restService.CallService("PROMOTION", request);
            showProgress();

        }

        /// <summary>
        /// An r_code of "0" fills the four labels, "104" reports a connection problem, and any
        /// other code reports that no record was found. The last two cases close the page.
        /// </summary>
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                JObject datajson = JObject.Parse(oj.ToString());
                if (datajson["r_code"].ToString() == "0")
                {
                    // An empty field shows "NA". A missing key makes the indexer return null, so
                    // ToString throws and the catch shows the generic error.
                    if (datajson["present_unit"].ToString() != "")
                        lblPresent.Text = datajson["present_unit"].ToString();
                    else
                        lblPresent.Text = "NA";

                    if (datajson["promoted_rank"].ToString() != "")
                        lblPromotedTo.Text = datajson["promoted_rank"].ToString();
                    else
                        lblPromotedTo.Text = "NA";

                    if (datajson["promotion_dt"].ToString() != "")
                        lblDtOfPro.Text = datajson["promotion_dt"].ToString();
                    else
                        lblDtOfPro.Text = "NA";
                    
                    if (datajson["authority"].ToString() != "")
                        lblAuthority.Text = datajson["authority"].ToString();
                    else
                        lblAuthority.Text = "NA";
                }
                else if (datajson["r_code"].ToString() == "104")
                {
                    // DisplayAlert is not awaited, so PopAsync starts without waiting for Ok.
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
                DisplayAlert("Error", "Some unexpected error occured", "Ok");
                Navigation.PopAsync();
            }
            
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
            // Disabling stackMain blocks input behind the overlay until hideProgress re-enables
            // it.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
    }
}

/*
 * Shows one observation record for the signed-in user, fetched from a web service. The constructor
 * fills the name, number and rank labels from App's static fields, stores the page in
 * App.ActiveMainLayoutObsCr, sends a JSON request tagged "OBSCR" through RestService, and covers
 * the page with a progress overlay. OnDataReceived takes the reply text, removes the overlay, and
 * either fills four detail labels or shows an alert and leaves the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCADRE
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ObsCR : ContentPage
	{
		public ObsCR ()
		{
			InitializeComponent ();

            App.ActiveMainLayoutObsCr = this;

            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;

            dynamic request = new JObject();

            request["srvcID"] = "F200";
            request["eventTyp"] = "OBSINCR";
            request["regtlno"] = App.regtno;

            RestService rest = new RestService();

            rest.CallService("OBSCR", request);

            // The overlay goes up only after CallService returns, so if OnDataReceived ran inside
            // that call, the overlay would stay on.
            showProgress();
        }

        public void OnDataReceived(object oj)
        {
            // The overlay is hidden before parsing, so it is gone on every outcome, including the
            // exception path.
            hideProgress();
            try
            {
                dynamic json = JObject.Parse(oj.ToString());

                // An r_code of "0" fills the labels, "104" is reported as a connection failure,
                // and any other code is reported as no record.
                if (json["r_code"].ToString() == "0")
                {
                    // An empty field shows "NA". A missing key gives null here, so ToString throws
                    // and the catch below handles it.
                    if (json["Type"].ToString() != "")
                    {
                        lblTypeofCr.Text = json["Type"].ToString();
                    }
                    else
                    {
                        lblTypeofCr.Text = "NA";
                    }

                    if (json["Duration"].ToString() != "")
                    {
                        lblDuration.Text = json["Duration"].ToString();
                    }
                    else
                    {
                        lblDuration.Text = "NA";
                    }

                    if (json["Record_dt"].ToString() != "")
                    {
                        lblDate.Text = json["Record_dt"].ToString();
                    }
                    else
                    {
                        lblDate.Text = "NA";
                    }

                    if (json["Observation"].ToString() != "")
                    {
                        lblObservation.Text = json["Observation"].ToString();
                    }
                    else
                    {
                        lblObservation.Text = "NA";
                    }
                }
                else if(json["r_code"].ToString() == "104")
                {
                    DisplayAlert("Connection error", "Could not connect to the server. Please check your internet and try again", "Ok");
                    // DisplayAlert is not awaited, so the page pops without waiting for the alert
                    // to close.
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
            // The main stack is disabled so it takes no input while loading.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
    }
}

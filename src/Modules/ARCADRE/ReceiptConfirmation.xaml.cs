/*
 * Shows a confirmation page with the user's name, number and rank from shared App fields, then
 * requests a status message from the server and displays it. The constructor stores the page in
 * App.ActiveMainLayoutRC, sends an F200 "ARRECEIVED" request through RestService and shows a
 * loading overlay. OnDataReceived takes the reply, hides the overlay and either shows the message
 * or alerts and leaves the page.
 */
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptConfirmation : ContentPage
    {
        public ReceiptConfirmation()
        {
            InitializeComponent();
            App.ActiveMainLayoutRC = this;
            lblName.Text = App.fullname;
            lblARNo.Text = App.regtno;
            lblRank.Text = App.rankname;
            dynamic oJsonObject = new JObject();
            oJsonObject["srvcID"] = "F200";
            oJsonObject["eventTyp"] = "ARRECEIVED";
            oJsonObject["regtlno"] = App.regtno;
             new LormeLin.Data.RestService().CallService("RECEIVED",oJsonObject);
            showProgress();
        }
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                JObject ojData = JObject.Parse(oj.ToString());
                // An r_code of "0" shows the message, "104" means a connection failure, and any
                // other code means no record. A missing key makes ToString throw, which falls to
                // the catch below.
                if(ojData["r_code"].ToString()=="0")
                {
                    // An empty message shows "NA" so the label is never blank.
                    if (ojData["Message"].ToString() != "")
                    {
                        lblMessage.Text = ojData["Message"].ToString();
                    }
                    else
                    {
                        lblMessage.Text = "NA";
                    }
                }
                else if (ojData["r_code"].ToString() == "104")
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
                DisplayAlert("Error", "Some unexpected error occured", "Ok");
                Navigation.PopAsync();
            }
        }
        public void hideProgress()
        {
            // Hiding the overlay and re-enabling stackMain lets the user interact with the page
            // again.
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
    }
}

/*
 * Loads the deputation records for the logged-in registration number and shows them in a list. The
 * constructor registers the page on App and calls loadDetails, which shows a busy overlay and
 * passes a request to RestService. OnDataReceived takes the reply text, clears the overlay, and
 * then either fills infoDList or shows an alert and usually leaves the page. showProgress and
 * hideProgress switch the same overlay controls on and off and disable or re-enable stackMain.
 */
using LormeLin.Data;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Deputation : ContentPage
    {
        public Deputation()
        {
            InitializeComponent();
            // Stored before loadDetails runs, so the page can be reached through App from the
            // moment the request is sent.
            App.ActiveMainLayoutDeputation = this;
            loadDetails();
        }
        public void loadDetails()
        {
            showProgress();
            dynamic detail = new JObject();
            detail["srvcID"] = "F200";  //Service ID
            detail["eventTyp"] = "ARCAMSPTODETAILS";  //Event Type
            detail["regtlno"] = App.regtno;  //Login Id
            RestService rest = new RestService();
            rest.CallService("DEPUTATION", detail);
        }

        /// <summary>
        /// Each row of r_data.data_0 is read by position: 0 is the serial, 1 the description, 2 the
        /// PTO and 3 the date.
        /// </summary>
        public void OnDataReceived(Object oj)
        {
            // The overlay is cleared before parsing so it disappears on every outcome, including a
            // parse failure.
            hideProgress();
            try
            {
                var json = JObject.Parse(oj.ToString());
                List<ArPTO> ptoList = new List<ArPTO>();
                if (json["r_code"].ToString() == "0")
                {
                    // An empty result is treated as a dead end: the user is alerted and the page
                    // is popped.
                    if (json["r_data"]["data_0"].Count() == 0)
                    {
                        DisplayAlert("No Data", "No record found", "Ok");
                        Navigation.PopAsync();
                    }
                    else
                    {
                        for (var i = 0; i < json["r_data"]["data_0"].Count(); i++)
                        {
                            string date = "NA";
                            // An empty date cell keeps "NA". Otherwise the text is parsed and
                            // reformatted as day-month-year with dashes.
                            if (json["r_data"]["data_0"][i][3].ToString() != "")
                            {
                                date = DateTime.Parse(json["r_data"]["data_0"][i][3].ToString()).ToString("dd-MM-yyyy");
                            }

                            ptoList.Add(new ArPTO
                            {
                                Serial = json["r_data"]["data_0"][i][0].ToString(),
                                Description = json["r_data"]["data_0"][i][1].ToString(),
                                PTO = json["r_data"]["data_0"][i][2].ToString(),
                                Date = date

                            });
                        }
                        infoDList.ItemsSource = ptoList;
                    }
                }
                else
                {
                    DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
                    Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Any exception while parsing or reading rows ends up here. Unlike the non-zero
                // r_code path, the page stays open and the list is left unchanged.
                DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
            }
        }
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible =false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            // Disabling stackMain blocks input until OnDataReceived calls hideProgress.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
    }
}

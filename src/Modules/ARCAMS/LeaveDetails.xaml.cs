/*
 * Page that asks the service for the current registration number's leave records and shows them in
 * a list. The constructor stores the page in App.ActiveMainLayoutLeave and then calls loadDetails.
 * loadDetails raises a progress overlay and sends the request. OnDataReceived takes the reply
 * text, lowers the overlay and binds one ArLeave per returned row. Error and empty cases alert the
 * user and mostly close the page.
 */
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveDetails : ContentPage
    {
        public LeaveDetails()
        {
            InitializeComponent();
            // The page is stored on App before loadDetails runs, so it is already in place when
            // the request goes out.
            App.ActiveMainLayoutLeave = this;
            loadDetails();
        }

        public void loadDetails()
        {
            showProgress();
            dynamic reqData = new Newtonsoft.Json.Linq.JObject();
            reqData["srvcID"] = "F200";
            reqData["eventTyp"] = "ARCAMSLEAVE";
            reqData["regtlno"] = App.regtno;
            RestService rs = new RestService();
            // Nothing is returned here, and the overlay stays up until OnDataReceived calls
            // hideProgress.
            rs.CallService("LEAVE", reqData);
        }
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                // Expects r_code, with r_data.data_0 as an array of rows; any missing key or bad
                // date throws and is reported below, leaving the list empty.
                JObject jsonResponse = JObject.Parse(oj.ToString());
                List<ArLeave> details = new List<ArLeave>();
                // Any r_code other than "0" shows an error and pops the page.
                if (jsonResponse["r_code"].ToString() == "0")
                {
                    // An empty data_0 alerts and closes the page, and the return skips binding the
                    // list.
                    if (jsonResponse["r_data"]["data_0"].Count() == 0)
                    {
                        DisplayAlert("No Data", "No record found", "Ok");
                        Navigation.PopAsync();
                        return;
                    }
                    for (var i = 0; i < jsonResponse["r_data"]["data_0"].Count(); i++)
                    {
                        string fDate = "NA";
                        // An empty date column becomes "NA", and any other value is reformatted as
                        // day-month-year.
                        if (jsonResponse["r_data"]["data_0"][i][1].ToString() != "")
                        {
                            fDate = DateTime.Parse(jsonResponse["r_data"]["data_0"][i][1].ToString()).ToString("dd-MM-yyyy");
                        }
                        string tDate = "NA";
                        if (jsonResponse["r_data"]["data_0"][i][2].ToString() != "")
                        {
                            tDate = DateTime.Parse(jsonResponse["r_data"]["data_0"][i][2].ToString()).ToString("dd-MM-yyyy");
                        }
                        // Column 0 is the type, 1 the start, 2 the end and 3 the total, which is
                        // kept as text.
                        details.Add(new ArLeave
                        {
                            Type = jsonResponse["r_data"]["data_0"][i][0].ToString(),
                            fromdate = fDate,
                            todate = tDate,
                            Total = jsonResponse["r_data"]["data_0"][i][3].ToString()
                        });
                    }
                    infoDList.ItemsSource = details;
                }
                else
                {
                    DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
                    Navigation.PopAsync();
                }
            }
            catch (Exception) { DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok"); }
        }

        public void hideProgress()
        {
            // Reverses showProgress, re-enabling stackMain so the page accepts input again.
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

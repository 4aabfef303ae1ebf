/*
 * Shows a page listing promotion records for the registration number in App.regtno. The
 * constructor stores this page in App.ActiveMainLayoutPromotion and sends an F200 request through
 * RestService. OnDataReceived then parses the JSON text reply into ArPromotion rows and binds them
 * to infoDList. showProgress and hideProgress bracket the request by covering and disabling the
 * main stack.
 */
using Xamarin.Forms.Xaml;
using LormeLin.Data;
using LormeLin.Modules.ARCAMS;
using System;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using LormeLin.Models;
using System.Linq;
namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Promotion : ContentPage
    {
        public Promotion()
        {
            InitializeComponent();
            // The static field holds only the most recently built page, and it is set before
            // loadDetails sends the request.
            App.ActiveMainLayoutPromotion = this;
            loadDetails();
        }
        public void loadDetails()
        {
            showProgress();
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "ARCAMSPROMOTION";
            request["regtlno"] = App.regtno;
            RestService rs = new RestService(); rs.CallService("PROMOTION_ARCAMS", request);
        }

        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                // oj + "" turns a null reply into an empty string, so Parse throws and the
                // catch reports it, leaving the list empty and the page open.
                JObject reply = JObject.Parse(oj + "");
                var PromDList = new List<ArPromotion>();
                // Concatenating with "" compares r_code as text, so both a string "0" and a
                // numeric 0 count as success.
                if (reply["r_code"] + "" == "0")
                {
                    // When there are zero rows, the page alerts and pops itself, and the return
                    // skips binding the list.
                    if (reply["r_data"]["data_0"].Count() == 0)
                    {
                        DisplayAlert("No Data", "No record found", "Ok");
                        Navigation.PopAsync(); return;
                    }
                    // Each row is a positional array: index 0 is rank, 1 is the date, 2 is pto and
                    // 3 is remarks.
                    for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                    {
                        string remarks = "NA";
                        string dtOfPromotion = "NA";
                        if (reply["r_data"]["data_0"][i][3] + "" != "")
                        {
                            remarks = reply["r_data"]["data_0"][i][3] + "";
                        }
                        // An empty date stays "NA", and any other value is reformatted as
                        // dd-MM-yyyy; an unparsable date throws into the catch.
                        if (reply["r_data"]["data_0"][i][1] + "" != "")
                        {
                            dtOfPromotion = (DateTime.Parse(reply["r_data"]["data_0"][i][1] + "")).ToString("dd-MM-yyyy");
                        }
                        PromDList.Add(new ArPromotion
                        {
                            Rank = reply["r_data"]["data_0"][i][0] + "",
                            DtOfPromotion = dtOfPromotion,
                            pto = reply["r_data"]["data_0"][i][2] + "",
                            Remarks = remarks
                        });
                    }
                    // The list is bound only after every row converts, so one bad row leaves it
                    // unbound.
                    infoDList.ItemsSource = PromDList;
                }
                else
                {
                    DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
                    Navigation.PopAsync(); return;
                }
            }
            catch (Exception e)
            {
                // Unlike a nonzero r_code, an exception leaves the page open.
                DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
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
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
    }
}

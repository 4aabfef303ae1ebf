/*
 * Lets the user pick a bill type, sends a bill-status request for it, and shows the returned rows
 * as a list. bsSubmit checks the selection, shows the progress overlay and sends the request
 * through RestService without waiting for a reply. OnDataReceived then parses the response text,
 * hides the overlay and shows the list, an alert, or an alert followed by leaving the page.
 * App.billType, set in bsSubmit, supplies the list heading in OnDataReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.CPBO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillStatus
    {
        /// <summary>
        /// Rows built from responses and bound to listBillStatus. The constructor does not clear
        /// it, and neither method does.
        /// </summary>
        private List<Models.BillStatusList> billStatusList = new List<Models.BillStatusList>();
        /// <summary>
        /// These four fields only carry one row's values from the JSON into the new list item
        /// inside the response loop.
        /// </summary>
        private string billYear;
        private string billMonth;
        private string billStatus;
        private string modifiedBy;

        public BillStatus()
        {
            InitializeComponent();
            // Stores this instance on App so other code can reach the current bill-status page.
            App.ActiveMainLayoutBillStatus = this;

            // The tId of the chosen entry is sent as bill_type_id. There is no entry with id 5.
            var billTypes = new List<BillType>();
            billTypes.Add(new BillType { tId = 1, tName = "Salary Bill" });
            billTypes.Add(new BillType { tId = 2, tName = "Arrear Bill" });
            billTypes.Add(new BillType { tId = 3, tName = "DA Arrear Bill" });
            billTypes.Add(new BillType { tId = 4, tName = "Honorium Bill" });
            billTypes.Add(new BillType { tId = 6, tName = "CDDO Payment Bill" });
            billTypes.Add(new BillType { tId = 7, tName = "Bonus Bill" });

            typeFilter.ItemsSource = billTypes;
        }

		/// <summary>
		/// Static, so the last selection is shared by every instance of this page.
		/// </summary>
		private static string selectedBillTypeID = "";
		private static string selectedBillTypeName = "";

		private void bsSubmit(object sender, EventArgs e)
		{
            var selectedBillType = (Models.BillType)typeFilter.SelectedItem;
            // SelectedItem is null when nothing is picked. The method returns before showProgress,
            // so the form stays enabled.
            if (selectedBillType == null)
            {
                DisplayAlert("Selection Error", "Please select the BILL TYPE!!", "Ok");
                return;
            }
            // The form stays disabled until hideProgress runs, which happens on every path through
            // OnDataReceived.
            showProgress();

            selectedBillTypeID = selectedBillType.tId.ToString();
            // App.billType is read back in OnDataReceived to build the list heading.
            selectedBillTypeName = App.billType = selectedBillType.tName;
            DateTime dt = DateTime.Today; // Current Date

            dynamic data = new JObject();
            data.bill_type_id = selectedBillTypeID;

            // The month is sent without a leading zero, e.g. March gives "3".
            data.bill_month = dt.Month.ToString(); 

            data.srvcID = "F200";

            data.eventTyp = "CPBO";
            data.REMOTE_ADDR = "REMOTE_ADDR";
            data.icno = App.regtno;
            data.regType = App.usertype;

            data.type = "BILL_STATUS";
            RestService rs = new RestService();
            // Nothing here waits for a reply. Results appear only when OnDataReceived is given the
            // response text.
            rs.CallService("BillStatus", data);
        }

        public async void OnDataReceived(object oj)
        {
            try
            {
                hideProgress();
                // If r_code_bill_status is missing, the indexer returns null, ToString then
                // throws, and the catch shows the error alert.
                var obj = JObject.Parse(oj.ToString());
                if (obj["r_code_bill_status"].ToString() == "0")
                {
                    // Counts the rows in the r_data array. Each row is itself an array of columns.
                    int n = obj["r_data"].Count();

                    if (n == 0)
                    {
                        await DisplayAlert("STATUS NOT AVAILABLE", "No data found for the selected BILL TYPE for last 6 months.", "OK");
                        return;
                    }

                    for (var i = 0; i < n; i++)
                    {
                        // Fields are read by column position in each row: 5 year, 6 month, 12
                        // status, 8 modified by. A row with fewer than 13 columns throws and the
                        // catch shows the error alert for the whole response.
                        billYear = (obj["r_data"][i][5].ToString());
                        billMonth = (obj["r_data"][i][6].ToString());
                        billStatus = (obj["r_data"][i][12].ToString());
                        modifiedBy = (obj["r_data"][i][8].ToString());

                        // GetMonthName turns the month column into a name, e.g. "3" or "03"
                        // becomes "March".
                        billStatusList.Add(new Models.BillStatusList
                        {
                            REGTL_NO = App.regtno,
                            BILL_YEAR = billYear,
                            BILL_MONTH = GetMonthName(billMonth),
                            BILL_STATUS = billStatus,
                            MODIFIED_BY = modifiedBy
                        });
                    }
                    // Hides the selection form and shows the list in its place.
                    cpboBillStatus.IsVisible = false;
                    stackBillStatusList.IsVisible = true;
                    // Gives a heading such as "List of Salary Bill Status (4)" for four rows.
                    lblListType.Text = "List of " + App.billType + " Status (" + n + ")";
                    listBillStatus.ItemsSource = billStatusList;
                    return;
                }
                else if (obj["r_code_bill_status"].ToString() == "101")
                {
                    // Code "101" leaves this page once the alert is answered; any other non-zero
                    // code keeps the page open with an error alert.
                    await DisplayAlert("STATUS NOT AVAILABLE", "No data found for the selected BILL TYPE for last 6 months.", "OK");
                    await Navigation.PopAsync();
                    return;
                }
                else
                {
                    await DisplayAlert("ERROR", "Some error occured, please try again.", "OK");
                }
            }
            catch (Exception)
            {
                hideProgress();
                await DisplayAlert("ERROR", "Some error occured, please try again.", "OK");
            }
        }

        /// <summary>
        /// Accepts month numbers with or without a leading zero. Null or any other text, e.g. "13"
        /// or " 3", gives an empty string.
        /// </summary>
        public string GetMonthName(string m)
        {
            if (m != null)
            {
                switch (m)
                {
                    case "01":
                    case "1":
                        return "January";
                    case "02":
                    case "2":
                        return "February";
                    case "03":
                    case "3":
                        return "March";
                    case "04":
                    case "4":
                        return "April";
                    case "05":
                    case "5":
                        return "May";
                    case "06":
                    case "6":
                        return "June";
                    case "07":
                    case "7":
                        return "July";
                    case "08":
                    case "8":
                        return "August";
                    case "09":
                    case "9":
                        return "September";
                    case "10":
                        return "October";
                    case "11":
                        return "November";
                    case "12":
                        return "December";
                }
            }
            return "";
        }

		public void showProgress()
		{
			// Shows the overlay and its background together and disables the form so it cannot be
			// submitted twice.
			ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
			cpboBillStatus.IsEnabled = false;
			ToProgressBar.IsRunning = true;
			lblLoad.Text = "Loading...";
		}

		public void hideProgress()
		{
			// Reverses showProgress but leaves the "Loading..." label text as it is.
			ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
			cpboBillStatus.IsEnabled = true;
			ToProgressBar.IsRunning = false;
		}
	}
}

/*
 * Builds the CPBO page, where the user asks a remote service for a monthly pay slip, a gratuity
 * and provident fund record or a Form-16 document, then saves any returned PDF. Each button
 * handler either opens a month or year picker overlay or sends a request at once, and the picker's
 * submit handler stores the choice in static fields before calling call(). call() merges those
 * fields into the shared myObject and sends it through RestService. OnDataReceived parses the JSON
 * reply, checks the type and result code, and passes base64 PDF text to HandlePdf, which decodes
 * it and offers to save it. showProgress and hideProgress lock and unlock the page around these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using LormeLin.Data;
using LormeLin.Interfaces;
using LormeLin.Modules.CPBO;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using SkiaSharp;
using LormeLin.Models;
using LormeLin.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.CPBO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPBOMain : ContentPage
    {
        /// <summary>
        /// Request body shared by every call from this page. It is never cleared, so keys written
        /// by one request type (month, year, part, bill_type) stay in later requests;
        /// OnDataReceived also reads "month" back from it to name the pay slip file.
        /// </summary>
        private JObject myObject = new JObject();
        private static string filename;

        private static string extension;
        private static string remarks;
        /// <summary>
        /// Start offset in years for the first Form-16 range; onFORM16 sets it to -3 or -2 and then
        /// moves it forward by one per list entry.
        /// </summary>
        private static int yearOffset;
        private static int fromYearOffset;
        private static int toYearOffset;

        /// <summary>
        /// Static loop counter for onFORM16; being static, it is shared by every instance of the
        /// page.
        /// </summary>
        private static int i;
        private static string payMonth = "";
        private static string payYear = "";
        private static string selectedYear = "";
        private static string selectedPart = "";
        private static string selectedBillType = "";
        private static string selectedBillTypeName = "";
        private static string billMonth = "";




        public CPBOMain()
        {
            InitializeComponent();
            // Keeps a reference to this page on App, so the current instance can be reached from
            // outside the page.
            App.ActiveMainLayoutCPB = this;
            
            // The two choices for partFilter; the chosen pId ("A" or "B") is sent as "part" in the
            // FORM16 request.
            List<Part> parts = new List<Part>();
            parts.Add(new Part { pId = "A", pName = "Part-A" });
            parts.Add(new Part { pId = "B", pName = "Part-B" });
            partFilter.ItemsSource = parts;
        }

        /// <summary>
        /// Maps a month number to its English name, taking both zero-padded and unpadded forms, so
        /// "07" and "7" both give "July". Any other input, including "00" or "13", returns an empty
        /// string.
        /// </summary>
        public string GetMonthName(string m)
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

            return "";
        }

        public void OnGoBack(object sender, EventArgs e)
        {
            stackChoice.IsVisible = true;
            stackBack.IsVisible = false;            
        }




#region monthlyPaySlip

        /// <summary>
        /// Fills the month picker with the six months before the current one, most recent first. In
        /// March, for example, the list runs from February back to September of the previous year.
        /// Each id is the two-digit month, such as "02", and each label is the full month name, a
        /// dash and the four-digit year.
        /// </summary>
        void onMPS(object sender, EventArgs e)
        {
            DateTime mydate = DateTime.Today;

            List<Month> months = new List<Month>();
            months.Add(new Month { id = mydate.AddMonths(-1).ToString("MM"), monthName = mydate.AddMonths(-1).ToString("MMMM-yyyy") });
            months.Add(new Month { id = mydate.AddMonths(-2).ToString("MM"), monthName = mydate.AddMonths(-2).ToString("MMMM-yyyy") });
            months.Add(new Month { id = mydate.AddMonths(-3).ToString("MM"), monthName = mydate.AddMonths(-3).ToString("MMMM-yyyy") });
            months.Add(new Month { id = mydate.AddMonths(-4).ToString("MM"), monthName = mydate.AddMonths(-4).ToString("MMMM-yyyy") });
            months.Add(new Month { id = mydate.AddMonths(-5).ToString("MM"), monthName = mydate.AddMonths(-5).ToString("MMMM-yyyy") });
            months.Add(new Month { id = mydate.AddMonths(-6).ToString("MM"), monthName = mydate.AddMonths(-6).ToString("MMMM-yyyy") });
            // The overlay is shown over a dimmed choice panel; OnBackButtonPressed or
            // OnDataReceived restores opacity 1.
            monthFilter.ItemsSource = months;
            stackChoice.BackgroundColor = Color.White;
            stackChoice.Opacity = .3;
            cpboMonth.IsVisible = true;
        }


        void mpsSubmit(object sender, EventArgs e)
        {
            Month m = (Month)monthFilter.SelectedItem;
            if (m == null)
            {
                DisplayAlert("No Month Selected", "Please select a month first", "Ok");
                return;
            }
            else
            {
                showProgress();
                payMonth = m.id;
                // The year is taken from the picker label by removing every character that is not
                // a digit or a dot, so "February-" followed by a year leaves just the four-digit
                // year.
                payYear = Regex.Replace(m.monthName, "[^0-9.]", "");
                // showProgress has just made the background visible; hiding it here leaves only
                // the spinner showing over the page.
                ForProgressBackground.IsVisible = false;
                cpboMonth.IsVisible = false;
                monthFilter.ItemsSource = null;
                call("MPS");
            }
        }



#endregion
#region gratuityAndProvidentFund
        /// <summary>
        /// Asks whether to fetch two years or one and sends the GPF request straight away, with no
        /// picker overlay or progress indicator.
        /// </summary>
        async void onGPF(object sender, EventArgs e)
        {
            string years;
            years = await DisplayActionSheet("Select one", "Last 2 years", "This year only", new string[] { "Please select your choice" });
            // Only the exact text "Last 2 years" selects 2; every other result, including the
            // "Please select your choice" button, sends 1. This integer replaces any string "year"
            // left in myObject by an earlier MPS request.
            if (years == "Last 2 years")
            {
                myObject["year"] = 2;
            }
            else
            {
                myObject["year"] = 1;
            }

            call("GPF");
        }
#endregion
#region formSixteen
        /// <summary>
        /// Offers two consecutive year ranges. In January to March the offset starts at -3,
        /// otherwise at -2. So after March of year Y the list is (Y-2)-(Y-1) and (Y-1)-Y, and in
        /// January to March it shifts one year earlier.
        /// </summary>
        void onFORM16(object sender, EventArgs e)
        {
            DateTime mydate = DateTime.Today;
            if (mydate.Month <= 3) { yearOffset = -3; }
            else { yearOffset = -2; }
            DateTime today = DateTime.Today;

            List<Year> years = new List<Year>();

           
            i = 1;
            while (i <= 2)
            {
                fromYearOffset = yearOffset;
                toYearOffset = yearOffset + 1;
               
                // id and yearNo are the same "from-to" string of two four-digit years, which
                // form16Submit relies on for its fixed character positions.
                years.Add(new Year { id = today.AddYears(fromYearOffset).Year.ToString() + "-" + today.AddYears(toYearOffset).Year.ToString(), yearNo = today.AddYears(fromYearOffset).Year.ToString() + "-" + today.AddYears(toYearOffset).Year.ToString() });
                yearOffset = yearOffset + 1;
                i++;
            }
            
            yearFilter.ItemsSource = years;
            stackChoice.BackgroundColor = Color.White;
            stackChoice.Opacity = .3;
            cpboYear.IsVisible = true;
        }


        void form16Submit(object sender, EventArgs e)
        {
            Year y = (Year)yearFilter.SelectedItem;
            Part p = (Part)partFilter.SelectedItem;
            if (y == null || p == null)
            {
                DisplayAlert("Selection Error", "Please select both the fields!!", "Ok");
                return;
            }
            else
            {
                showProgress();
                // Removes the two characters at index 5 and 6, shortening the second year to its
                // last two digits: an id of "abcd-efgh" becomes "abcd-gh".
                selectedYear = y.id.Remove(5, 2);
                selectedPart = p.pId;
                ForProgressBackground.IsVisible = false;
                cpboYear.IsVisible = false;
                yearFilter.ItemsSource = null;
                call("FORM16");
            }
        }
#endregion
#region statusChecking
        /// <summary>
        /// Shows the no-record alert without sending any request; onBillStatus below behaves the
        /// same way.
        /// </summary>
        void onLPCStatus(object sender, EventArgs e)
        {
            DisplayAlert("No Record", "No Record Found", "Ok");
            return;
        }
        void onBillStatus(object sender, EventArgs e)
        {
            DisplayAlert("No Record", "No Record Found", "Ok");
        }

        #endregion


        /// <summary>
        /// Adds the fields for the chosen request type, then the fixed service fields and the user
        /// details from App. fin_year is reset to an empty string on every call, so only a FORM16
        /// request sends a non-empty value.
        /// </summary>
        private void call(string type)
        {
            myObject["fin_year"] = "";
            if (type == "MPS")
            {
                myObject["month"] = payMonth;
                myObject["year"] = payYear;
                
            }
            if (type == "FORM16")
            {
                myObject["fin_year"] = selectedYear;
                myObject["part"] = selectedPart;
            }

            if (type == "BILL_STATUS")
            {
                myObject["bill_type"] = selectedBillType;
                myObject["bill_month"] = billMonth;
            }

            myObject["srvcID"] = "F200";
            myObject["eventTyp"] = "CPBO";
            myObject["REMOTE_ADDR"] = "REMOTE_ADDR";
            myObject["tid"] = App.tid;
            myObject["uid"] = App.uid;
            myObject["icno"] = App.regtno;            
            myObject["regType"] = App.usertype;
            // The request type strings are "MPS", "GPF", "FORM16" and "BILL_STATUS", while
            // OnDataReceived expects "PAYSLIP" or "FORM16" in the reply.
            myObject["type"] = type;
            myObject["rank"] = App.rankname;

            //call service

            RestService rs = new RestService();
            rs.CallService(nameof(CPBOMain), myObject);
        }


#region extra
        /// <summary>
        /// Back first closes an open month or year picker and clears its list. With no picker open,
        /// it replaces the whole main page with a new Dashboard inside a fresh NavigationPage.
        /// Returning true stops the platform's default back handling in every case.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (cpboMonth.IsVisible)
            {
                ForProgressBackground.IsVisible = false;
                cpboMonth.IsVisible = false;
                stackChoice.Opacity = 1;
                monthFilter.ItemsSource = null;
            }
            else if (cpboYear.IsVisible)
            {

                ForProgressBackground.IsVisible = false;
                cpboYear.IsVisible = false;
                stackChoice.Opacity = 1;
                yearFilter.ItemsSource = null;
            }
            else {
                Application.Current.MainPage = new NavigationPage(new Dashboard());
            }
            return true;
        }

        public async void OnDataReceived(object oj)
        {
            try
            {
                stackChoice.Opacity = 1;
                hideProgress();
                // A missing key or unparseable payload throws inside this try. The catch hides
                // the progress overlay and shows the error alert.
                JObject ojson = JObject.Parse(oj.ToString());
                // A reply whose eventTyp is not "CPBO" gets the generic error. A CPBO reply with
                // another type, or with a result code other than "0" or "101", only hides the
                // progress overlay.
                if (ojson["eventTyp"].ToString() == "CPBO")
                {
                    if (ojson["type"].ToString() == "PAYSLIP")
                    {
                        // "0" means the PDF is included and "101" means no document was found.
                        if (ojson["r_code_payslip"].ToString() == "0")
                        {
                            // The file is named from the month in the request that was last sent,
                            // so a request for "07" is saved as "payslip_July".
                            filename = "payslip_" + GetMonthName(myObject["month"].ToString());

                            HandlePdf(ojson["pdfstring"].ToString(), filename);
                        }else if (ojson["r_code_payslip"].ToString() == "101")
                        {
                            hideProgress();
                            await DisplayAlert("Error", "Pay Slip not found for the selected month!!", "ok");
                        }
                    }else if (ojson["type"].ToString() == "FORM16")
                    {
                        if (ojson["r_code_form16"].ToString() == "0")
                        {
                            // The Form-16 file name comes from the reply itself, not from the
                            // request.
                            HandlePdf(ojson["pdf"].ToString(), ojson["filename"].ToString());
                        }else if (ojson["r_code_form16"].ToString() == "101")
                        {
                            hideProgress();
                            await DisplayAlert("Error", "Form-16 not found for the selected year!!", "ok");
                        }
                    }
                }
                else
                {
                    hideProgress();
                    await DisplayAlert("Error", "Some error occured", "Try Again");
                }
            }
            catch (Exception)
            {
                hideProgress();
                await DisplayAlert("Error", "Some error occured", "Try Again");
                return;
            }
        }

        #endregion

        public void hideProgress()
        {
            // Hides the spinner and its background and re-enables the main stack; calling it when
            // nothing is showing does no harm.
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        /// <summary>
        /// Same as showProgress except for the "Downloading..." label.
        /// </summary>
        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Downloading...";
        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }

        /// <summary>
        /// Decodes the base64 PDF, then offers to save it. Choosing Cancel or dismissing the sheet
        /// does nothing more.
        /// </summary>
        async void HandlePdf(string pdf, string filename)
        {
            // This local value shadows the static extension field, so every file is saved with
            // "pdf".
            string extension = "pdf";
            // An invalid base64 string throws here, before the first await. In an async void
            // method the exception would not reach the caller's try block in OnDataReceived, so
            // it is caught here and the page's error alert is shown.
            byte[] pdfAsBytes;
            try
            {
                pdfAsBytes = Convert.FromBase64String(pdf);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Some error occured", "Try Again");
                return;
            }
             // The decoded bytes are wrapped in a memory stream that is passed to the App file
             // helpers.
             System.IO.Stream pdfstream = new System.IO.MemoryStream(pdfAsBytes);
            string action = await DisplayActionSheet("FILE IS READY", "Cancel", null, new string[] { "Download"});

            if (action == "View")
            {
                string path = App.ViewFileFromDB(pdfstream, filename, extension);

                if (path == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(path);
                }
            }
            else if (action == "Download")
            {

                // The page stays locked while the file is written and the result alert is awaited,
                // and it is unlocked only after that alert closes.
                showProgress();

                // The App helper reports failure by returning the string "error"; any other return
                // value counts as success.
                if (App.DownloadFileFromDB(pdfstream, filename, extension) == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DisplayAlert("Downloaded", "File has been downloaded successfully.\n" + "Please go to Internal Storage -> GALVAVEL -> Documents folder to view it.", "OK");
                }
                hideProgress();


            }
        }


        /// <summary>
        /// Sends a GETPDF request for one stored PDF by id. It builds its own local request object,
        /// which hides the shared field, so none of the keys in myObject are sent or changed.
        /// </summary>
        void retrievePDF(int id)
        {
            JObject myObject = new JObject();

            myObject["srvcID"] = "F200";
            myObject["eventTyp"] = "GETPDF";
            myObject["REMOTE_ADDR"] = "REMOTE_ADDR";
            myObject["pdf_id"] = id;
            //call service

            RestService rs = new RestService();
            rs.CallService("ARGIS", myObject);
            // The progress overlay is shown only after the request has been handed to RestService.
            showProgress();
        }

        /// <summary>
        /// Opens the bill status page on top of this one in the navigation stack, unlike the
        /// Dashboard back action, which replaces the main page.
        /// </summary>
        void onBILL_STATUS(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BillStatus());
        }
    }
}

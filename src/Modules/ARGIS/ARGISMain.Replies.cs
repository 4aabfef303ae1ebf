/*
 * Handles the loan-status request and the server replies shown on this page. onLoanSubmit sends an
 * EMI_STATUS request built from the picked loan type and the App session values, then raises the
 * progress overlay. OnDataReceived hides the overlay, parses the reply JSON and routes on eventTyp
 * to fill the annual-statement, payment-status, HBA, EMI or PDF views, reading result rows from
 * r_data.data_0 by column position. A GETPDF reply goes on to HandlePdf, which decodes the Base64
 * file and lets the user view or save it. The back button replaces the root page with the
 * dashboard.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using LormeLin.Interfaces;

namespace LormeLin.Modules.ARGIS
{
    public partial class ARGISMain : ContentPage
    {
        /// <summary>
        /// Needs a picker selection: with none, only an alert is shown and no request goes out. The
        /// loan type is sent as the selected item's ToString text.
        /// </summary>
        public void onLoanSubmit(object sender, EventArgs e)
        {
            Object loanType = loanPicker.SelectedItem;
            if (loanType != null)
            {
                // srvcID and eventTyp select the server operation, and icno, tid and uid come from
                // the App-wide session values, which must already be set when the user submits.
                dynamic jo = new JObject();
                jo["srvcID"] = "F200";
                jo["eventTyp"] = "EMI_STATUS";
                jo["REMOTE_ADDR"] = "REMOTE_ADDR";
                jo["icno"] = App.regtno;
                jo["tid"] = App.tid;
                jo["uid"] = App.uid;
                jo["loantype"] = loanType.ToString();

                var ser = new LormeLin.Data.RestService();

                ser.CallService("ARGIS", jo);

                // The overlay disables stackMain, so the form cannot be resubmitted until
                // hideProgress runs, which OnDataReceived does as its first step.
                showProgress();
            }
            else
            {
                DisplayAlert("Loan Type", "Please select a loan type.", "Ok");
            }

        }

        /// <summary>
        /// Every field access below uses JSON indexers that throw on a missing key or a short
        /// array, and the outer catch swallows any such exception, so handling stops silently and
        /// keeps whatever labels were already set. Only r_code 0 and 106 change the page; any other
        /// code leaves it as it is.
        /// </summary>
        public void OnDataReceived(Object oj)
        {
            hideProgress();
            try
            {
                JObject jo = JObject.Parse(oj.ToString());
                {
                    if (jo["r_code"].ToString() == "0")
                    {
                        if (jo["eventTyp"].ToString() == "ARGISANNUALSUB")
                        {
                            // An empty result array serializes to exactly "[]", which is how empty
                            // data is detected here and in the branches below. Row 0, columns 0 to
                            // 3, fill opening balance, savings, interest and closing balance in
                            // that order.
                            if (jo["r_data"]["data_0"].ToString() != "[]")
                            {
                                txtOpeningBalance.Text = jo["r_data"]["data_0"][0][0].ToString();
                                txtSavingC.Text = jo["r_data"]["data_0"][0][1].ToString();
                                txtInterest.Text = jo["r_data"]["data_0"][0][2].ToString();
                                txtClosingBalance.Text = jo["r_data"]["data_0"][0][3].ToString();
                            }
                            else if (jo["r_data"]["data_0"].ToString() == "[]")
                            {
                                // Unlike the other events, empty data here shows NA in all four
                                // fields rather than an alert.
                                txtOpeningBalance.Text = "NA";
                                txtSavingC.Text = "NA";
                                txtInterest.Text = "NA";
                                txtClosingBalance.Text = "NA";
                            }
                        }
                        else if (jo["eventTyp"].ToString() == "ARGISPAYMENTSTATUS")
                        {
                            if (jo["r_data"]["data_0"].ToString() != "[]")
                            {
                                // Expects at least three rows, each supplying columns 0, 1 and 2
                                // for one displayed line. Column 2 is parsed with DateTime.Parse
                                // and shown as dd-MM-yyyy, so a value it rejects ends handling
                                // through the outer catch.
                                txtP1.Text = jo["r_data"]["data_0"][0][0].ToString();
                                txtSA1.Text = jo["r_data"]["data_0"][0][1].ToString();
                                txtSD1.Text = DateTime.Parse(jo["r_data"]["data_0"][0][2].ToString()).ToString("dd-MM-yyyy");
                                txtP2.Text = jo["r_data"]["data_0"][1][0].ToString();
                                txtSA2.Text = jo["r_data"]["data_0"][1][1].ToString();
                                txtSD2.Text = DateTime.Parse(jo["r_data"]["data_0"][1][2].ToString()).ToString("dd-MM-yyyy");
                                txtP3.Text = jo["r_data"]["data_0"][2][0].ToString();
                                txtSA3.Text = jo["r_data"]["data_0"][2][1].ToString();
                                txtSD3.Text = DateTime.Parse(jo["r_data"]["data_0"][2][2].ToString()).ToString("dd-MM-yyyy");
                            }
                            else if (jo["r_data"]["data_0"].ToString() == "[]")
                            {
                                DisplayAlert("Alert", "No Data Found", "OK");
                            }
                        }
                        else if (jo["eventTyp"].ToString() == "HBA_UPDATE")
                        {
                            if (jo["r_data"]["data_0"].ToString() != "[]")
                            {
                                //applnRecvd,amount,applnSts,remarks
                                txtApplRecDt.Text = DateTime.Parse(jo["r_data"]["data_0"][0][0].ToString()).ToString("dd-MM-yyyy");
                                txtAmount.Text = jo["r_data"]["data_0"][0][1].ToString();
                                txtApplStatus.Text = jo["r_data"]["data_0"][0][2].ToString();
                                txtRemarks.Text = jo["r_data"]["data_0"][0][3].ToString();

                                // Only an APPROVED status gets the approval date from column 4
                                // appended, giving text of the form "APPROVED on dd-MM-yyyy". If
                                // column 4 is absent or cannot be parsed, the inner catch keeps
                                // the plain status already set above.
                                if (jo["r_data"]["data_0"][0][2].ToString() == "APPROVED")
                                {
                                    try
                                    {
                                        txtApplStatus.Text = jo["r_data"]["data_0"][0][2].ToString() + " on " + DateTime.Parse(jo["r_data"]["data_0"][0][4].ToString()).ToString("dd-MM-yyyy");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    txtApplStatus.Text = jo["r_data"]["data_0"][0][2].ToString();
                                }
                            }
                            else if (jo["r_data"]["data_0"].ToString() == "[]")
                            {
                                DisplayAlert("Alert", "No Data Found", "OK");
                            }
                        }
                        else if (jo["eventTyp"].ToString() == "EMI_STATUS")
                        {
                            // With an empty data_0, this event changes nothing on screen and shows
                            // no alert.
                            if (jo["r_data"]["data_0"].ToString() != "[]")
                            {
                                // The no-record and button sections are hidden before the report
                                // is shown, so the two views never appear together.
                                stackNoRecord.IsVisible = stackButtons.IsVisible = false;
                                stackReport.IsVisible = true;
                                // The loan type label shows the type picked.
                                // Each amount below falls back to "NA" when it is empty.
                                txtTypeOfLoan.Text = loanPicker.SelectedItem.ToString();

                                // These three amounts sit at the top level of the reply rather
                                // than in r_data.data_0. A key that is absent throws, and the
                                // outer catch leaves the remaining labels unchanged.
                                if (jo["total_amt"].ToString() != "" && jo["total_amt"].ToString() != null)
                                {
                                    txtTotalAmount.Text = jo["total_amt"].ToString();
                                }
                                else
                                {
                                    txtTotalAmount.Text = "NA";
                                }
                                if (jo["amt_received"].ToString() != "" && jo["amt_received"].ToString() != null)
                                {
                                    txtAmtReceived.Text = jo["amt_received"].ToString();
                                }
                                else
                                {
                                    txtAmtReceived.Text = "NA";
                                }
                                if (jo["balance"].ToString() != "" && jo["balance"].ToString() != null)
                                {
                                    txtAmtbalance.Text = jo["balance"].ToString();
                                }
                                else
                                {
                                    txtAmtbalance.Text = "NA";
                                }
                            }
                        }
                        else if(jo["eventTyp"].ToString() == "GETPDF")
                        {
                            // The reply carries the whole file as a Base64 string plus its name.
                            // HandlePdf is async void, so OnDataReceived returns while the action
                            // sheet is still open.
                            HandlePdf(jo["pdf"].ToString(), jo["filename"].ToString());
                        }
                    }
                    else if (jo["r_code"].ToString() == "106")
                    {
                        // Code 106 switches to the no-data view through DisplayNoResult.
                        DisplayNoResult();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public void hideProgress()
        {
            // Undoes both showProgress and showDownloadProgress; lblLoad keeps its last text.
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

        /// <summary>
        /// Same overlay as showProgress with a different label; the download path in HandlePdf uses
        /// showProgress instead.
        /// </summary>
        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Downloading...";
        }

        public void DisplayNoResult()
        {
            // Shows both no-data sections and hides the choice menu and the five result sections
            // named here.
            stackNoData.IsVisible = stackNoRecord.IsVisible = true;
            stackChoice.IsVisible = stackHbaUpdate.IsVisible = stackPaymentStatus.IsVisible = stackReport.IsVisible = stackAnnualStatement.IsVisible = emiStatus.IsVisible = false;
        }
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            // Returning true consumes the hardware back press, so the platform does not pop or
            // close the page itself; navigation goes through BackButtonPressed instead.
            return true;
        }
        public async Task BackButtonPressed()
        {
            // Replacing MainPage discards the current page stack rather than popping it, so the
            // dashboard becomes the new root.
            Application.Current.MainPage = new LormeLin.Pages.Dashboard();
        }

        private void onConveyance(object sender, EventArgs e)
        {
            callPDF(3);
        }

        private async void HandlePdf(String pdf, String filename)
        {
            string extension = "pdf";
            // Invalid Base64 throws here. Because this is an async void method, the exception is
            // not caught by the try in OnDataReceived, so it is caught here.
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(pdf);
            }
            catch (Exception)
            {
                await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, ConstValues.TAG_BTN_TRYAGAIN);
                return;
            }

            // The stream wraps the decoded bytes in memory and is handed to whichever App helper
            // the user picks.
            Stream pdfstream = new MemoryStream(bytes);

            // The sheet returns the chosen button text. Cancel, or dismissing the sheet, matches
            // neither branch, so nothing further happens.
            string action = await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null, "View", "Download");

            if (action == "View")
            {
                // ViewFileFromDB returns the string "error" on failure; any other value is passed
                // to the platform's IOpenFileFromStorage implementation, obtained from
                // DependencyService, to open the file.
                var result = App.ViewFileFromDB(pdfstream, filename, extension);
                if (result == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                    return;
                }
                else
                {
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(result);
                    return;
                }
            }
            else if (action == "Download")
            {
                // The overlay disables the page during the save. hideProgress runs only after
                // whichever alert appears has been dismissed, because both alerts are awaited
                // first.
                showProgress();
                var result = App.DownloadFileFromDB(pdfstream, filename, extension);
                if (result == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DisplayAlert("Downloaded", "File has been successfully downloaded.\nPlease check in Storage->ARSPARSH->Documents", "Ok");
                }
                hideProgress();
            }
        }
    }
}

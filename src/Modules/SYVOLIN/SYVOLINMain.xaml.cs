/*
 * Drives one page that acts as several screens by switching the visibility of its stack layouts: a
 * choice menu with contact details, a claim-type picker for a proforma request, and a list of PDF
 * documents. Picking a claim or a document builds a JSON request, passes it to
 * RestService.CallService under the "SYVOLIN" name and shows a spinner. OnDataReceived handles the
 * reply: it hides the spinner and then either fills the proforma report fields or passes a Base64
 * PDF to HandlePdf. The constructor stores this page in App.ActiveMainLayoutSYVOLIN.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeLin.Pages;
using LormeLin.Interfaces;
using LormeLin.Data;
using Newtonsoft.Json.Linq;
using LormeLin.Models;
using System.IO;

namespace LormeLin.Modules.SYVOLIN
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SYVOLINMain : ContentPage
    {
        // ***********************************************    STARTS HERE   ***********************************************

        public SYVOLINMain()
        {
            // InitializeComponent must run first, because it creates the named stacks, picker and
            // list that the lines below use.
            InitializeComponent();
				App.ActiveMainLayoutSYVOLIN = this;

            // This is the starting screen, with the choice menu and contact details shown and
            // every other panel hidden; OnGoBack restores the same state.
            stackChoice.IsVisible = stackContact.IsVisible = true;
            stackDocuments.IsVisible = stackProforma.IsVisible
                = stackNoRecord.IsVisible = stackBack.IsVisible = false;
			// The url field is the pdf_id that callPDF sends to the service, not an address;
			// claimId is what onProformaSubmit sends as the claim type.
			List<Claims> listData = new List<Claims>();
			listData.Add(new Claims { claimId = 1, claimName = "Natural Calamity Grant", url = "4", fileName = "Natural Calamity Grant.pdf" });
			listData.Add(new Claims { claimId = 2, claimName = "Funeral Grant", url = "5", fileName = "Funeral Grant.pdf" });
			listData.Add(new Claims { claimId = 3, claimName = "Marriage Grant", url = "6", fileName = "Marriage Grant.pdf" });
			listData.Add(new Claims { claimId = 4, claimName = "One Time Old Age Grant", url = "7", fileName = "One Time Old Age Grant.pdf" });
			listData.Add(new Claims { claimId = 5, claimName = "Medical Grant", url = "8", fileName = "Medical Grant.pdf" });
			listData.Add(new Claims { claimId = 6, claimName = "School Education Grant", url = "9", fileName = "School Education Grant.pdf" });
			listData.Add(new Claims { claimId = 7, claimName = "Higher Education Grant", url = "10", fileName = "Higher Education Grant.pdf" });
			listData.Add(new Claims { claimId = 8, claimName = "Constant Attendant Allce.", url = "11", fileName = "Constant Attendant Allce.pdf" });
			listData.Add(new Claims { claimId = 9, claimName = "Entitled Allowance List Provided by SYVOLIN", url = "17", fileName = "Entitled Allowance List Provided by SYVOLIN.pdf" });
			listData.Add(new Claims { claimId = 10, claimName = "Various Documents Required", url = "18", fileName = "Various Documents Required.pdf" });

			// One list feeds both controls, so a row's url is used when it is tapped in the
			// document list and its claimId when it is chosen in the picker. For example, tapping
			// Funeral Grant calls callPDF("5"), while choosing it in the picker sends claimId 2.
			PdfListView.ItemsSource = claimPicker.ItemsSource= listData;


        }

        public void OnGoBack(object sender, EventArgs e)
        {
            // ForProgress is hidden along with the panels, so going back also clears a spinner
            // that is still showing.
            stackDocuments.IsVisible = ForProgress.IsVisible = stackNoRecord.IsVisible = stackProforma.IsVisible = stackBack.IsVisible = false;
            stackChoice.IsVisible = stackContact.IsVisible = true;
        }



        public void onProforma(object sender, EventArgs e)
        {
			// The buttons are shown and the report hidden, so a report filled by an earlier reply
			// is out of view before a new request is made.
			stackProformaButtons.IsVisible = stackProforma.IsVisible = stackBack.IsVisible= true;
			stackChoice .IsVisible= stackProformaReport.IsVisible = stackContact.IsVisible = ForProgress.IsVisible =stackNoRecord.IsVisible= false;
        }

        public void onProformaSubmit(object sender, EventArgs e)
        {
            // SelectedItem is null until a claim is picked, and the as-cast gives null for any
            // item that is not a Claims; both cases lead to the alert.
            Claims claim = claimPicker.SelectedItem as Claims;
            if (claim != null)
            {
                showProgress();
                dynamic obj = new JObject();
                obj["srvcID"] = "F200";
                // OnDataReceived compares the reply's eventTyp with this exact string, so the two
                // must stay spelled alike.
                obj["eventTyp"] = "SYVOLIN_PORFORMA";
                obj["REMOTE_ADDR"] = "REMOTE_ADDR";
                obj["icno"] = App.regtno;
                obj["tid"] = App.tid;
                obj["uid"] = App.uid;
                obj["claimId"] = claim.claimId;
                RestService rs = new RestService();
                // The result of the call is not used here; the report is filled later in
                // OnDataReceived, which also hides the spinner shown above.
                rs.CallService("SYVOLIN", obj);
            }
            else
                DisplayAlert("Claim Type", "Please select a claim.", "Ok");


        }





        /*********************************************   GRID FUNCTIONS   ********************************************/



        public void onDocuments(object sender, EventArgs e)
        {
            stackDocuments.IsVisible = stackBack.IsVisible = true;
			stackChoice.IsVisible =stackProforma.IsVisible= stackContact.IsVisible = ForProgress.IsVisible =stackNoRecord.IsVisible= false;
        }



		async void PdfListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Setting SelectedItem back to null at the end raises this event again with a null
			// item, and this early return ignores that second call.
			if (e?.SelectedItem == null) return; // has been set to null, do not 'process' tapped event

			var selectedRow = e.SelectedItem as Claims;

			if (selectedRow != null)
			{
				// The row's url is the pdf id sent to the service, for example "9" for School
				// Education Grant.
				callPDF(selectedRow.url);
			}

			((ListView)sender).SelectedItem = null; // de-select the row
		}

        private void callPDF(string id)
        {
            dynamic obj = new JObject();
            obj["srvcID"] = "F200";
            obj["eventTyp"] = "GETPDF";
            obj["REMOTE_ADDR"] = "REMOTE_ADDR";
            obj["pdf_id"] = id;

            RestService rs = new RestService();
            rs.CallService("SYVOLIN", obj);

            // The spinner stays visible until OnDataReceived calls hideProgress.
            showProgress();
        }


        public async void onForthcoming(object sender, EventArgs e)
        {
			// "15" is a fixed pdf id that none of the rows in listData carry.
			callPDF("15");
        }





        /*********************************************   WORK ON DATA   ********************************************/


        public void onProforma3(object sender, EventArgs e)
        {
        }

        public void onProforma4(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The argument only needs a ToString that yields JSON. Only r_code "0" is treated as
        /// success, and then the reply's eventTyp picks the branch. A parse failure or a missing
        /// key throws and ends in the catch.
        /// </summary>
        public void OnDataReceived(object oj)
        {
            try
            {
                dynamic obj = JObject.Parse(oj.ToString());
                if (obj["r_code"].ToString() == "0")
                {
                    hideProgress();

                    if (obj["eventTyp"].ToString() == "SYVOLIN_PORFORMA")
                    {
                        stackProformaButtons.IsVisible = false;
						stackProformaReport.IsVisible = true;

                        txtRegtlNo.Text = App.regtno;
                        // The first row of data_0 is read: column 0 is parsed as a date and shown
                        // as dd-MM-yyyy, and columns 1 and 2 fill rank and name. A value that does
                        // not parse throws and ends in the catch.
                        txtDtSubmission.Text = DateTime.Parse(obj["r_data"]["data_0"][0][0].ToString()).ToString("dd-MM-yyyy");

						txtRank.Text = obj["r_data"]["data_0"][0][1].ToString();
						txtName.Text = obj["r_data"]["data_0"][0][2].ToString();

                    }
                    else if (obj["eventTyp"].ToString() == "GETPDF")
                    {
                        // The reply's own filename is passed on, not the fileName from listData.
                        HandlePdf(obj["pdf"].ToString(), obj["filename"].ToString());
                    }


                }
                else
                {
                    // Code "106" switches to the no-record panel; any other non-zero code only
                    // hides the spinner and shows no message.
                    if (obj["r_code"].ToString() == "106")
                    {
                        hideProgress();
                        displayNoresult();
                    }
                    else
                    {
                        hideProgress();
                    }
                }
            }
            catch (Exception)
            {
                // Every failure is silent apart from removing the spinner.
                hideProgress();
            }
        }


        public void displayNoresult()
        {
            // The back row is shown so that OnGoBack can return to the starting screen.
            stackNoRecord.IsVisible = stackBack.IsVisible = true;
            stackChoice.IsVisible  = stackContact.IsVisible = false;
			stackDocuments.IsVisible = stackProforma.IsVisible  = false;
        }

        public void hideProgress()
        {
            ForProgress.IsVisible = false;
            ToProgressBar.IsEnabled = false;
            ToProgressBar.IsRunning = false;
        }


        public void showProgress()
        {
            ForProgress.IsVisible = true;
            ToProgressBar.IsEnabled = true;
            ToProgressBar.IsRunning = true;
        }



        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            // Returning true stops the default back navigation; BackButtonPressed replaces the
            // main page instead.
            return true;
        }

        public async Task BackButtonPressed()
        {
            // Assigning MainPage replaces the whole page rather than popping this one off a
            // navigation stack.
            Application.Current.MainPage = new LormeLin.Pages.Dashboard();
        }



        private async void HandlePdf(string pdf, string filename)
        {
            string extension = "pdf";
			// The same stream serves whichever action is picked.
			byte[] fileBytes = Convert.FromBase64String(pdf);
			Stream pdfstream = new MemoryStream(fileBytes);

			// Cancel returns "Cancel", and dismissing the sheet may return null; neither matches a
			// branch, so nothing happens.
			var action = await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null, new string[] { "View", "Download" });

			if (action == "View")
			{
                // ViewFileFromDB returns either a file path or the string "error"; on success the
                // platform's IOpenFileFromStorage service opens that path.
                string filePath = App.ViewFileFromDB(pdfstream, filename, extension);
                if (filePath == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(filePath);
                }
			}
			else if (action == "Download")
			{
                // The spinner stays up while the alert is awaited and is hidden only after the
                // user dismisses it.
                showProgress();
				if (App.DownloadFileFromDB(pdfstream, filename,extension) == "error")
				{
					await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
				}
				else
				{
					await DisplayAlert("Downloaded", "File has been successfully downloaded.\nPlease check in Storage->GALVAVEL->Documents", "Ok");
				}
                hideProgress();
			}


        }


    }
}

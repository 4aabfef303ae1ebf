/*
 * Shows a page of service-history sections and fetches a service-record PDF. Section buttons push
 * their own pages. The service-record button shows a loading overlay and posts a JSON request
 * through RestService. OnDataReceived takes the reply, hides the overlay, checks the result code
 * and passes the Base64 PDF to HandlePdf, which lets the user view or save the file through App
 * helpers. The constructor stores this page in App.ActiveMainLayoutARCMAIN, and the back button
 * replaces the main page with the dashboard.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARCAMSMain : ContentPage
    {
        public ARCAMSMain()
        {
            InitializeComponent();
            // Stores this instance on App, replacing any page held there before.
            App.ActiveMainLayoutARCMAIN = this;
        }

        /// <summary>
        /// oj is turned into text with ToString and parsed as JSON, so a null oj throws inside the
        /// try and ends in the error alert.
        /// </summary>
        public async void OnDataReceived(Object oj)
        {
            // The overlay is hidden before parsing, so it goes away even when the reply is
            // malformed and the catch below shows the error alert.
            hideProgress();
            try 
            {
                JObject reply = JObject.Parse(oj.ToString());
                // Only "0" counts as success; any other code shows the generic alert, and a reply
                // missing "r_code" throws into the catch, which shows it too.
                if (reply["r_code"].ToString() == "0")
                {
                    // A reply with code 0 but another eventTyp is ignored with no message, and the
                    // overlay is already hidden by then.
                    if (reply["eventTyp"].ToString() == "ARCAMSSERVICE")
                    {
                        HandlePdf(reply["pdfstring"].ToString(), "sheetroll");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Some Unexpected error occured. Please try again", "Ok");
                }
            }
            catch(Exception)
            {
                await DisplayAlert("Error", "Some Unexpected error occured. Please try again", "Ok");
            }
        }
        public void hideProgress()
        {         
            // Undoes showProgress step for step, but leaves the label text as it is.
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            // Disabling stackMain stops taps on the controls inside it while the overlay is up.
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }

        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            // Returning true tells Xamarin.Forms the back press is handled, so the default pop
            // does not run. The task from BackButtonPressed is not awaited.
            return true;
        }
        public async Task BackButtonPressed()
        {
            // Replacing MainPage drops this page and its navigation stack instead of popping back.
            Application.Current.MainPage = new Pages.Dashboard();
        }
        private void onPosting(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Posting());
        }
        private void onMACP(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new MACP());
        }
        private void onPromotion(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Promotion());
        }
        private void onDeputation(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new Deputation());
        }
        private void onLeaveDetails(Object sender, EventArgs e)
        {
            Navigation.PushAsync(new LeaveDetails());
        }
        private void onServiceRecord(Object sender, EventArgs e)
        {
            showProgress();
            // Each string assigned through the JObject indexer becomes a JSON string value. The
            // request carries service ID F200, the event type that the reply is later matched on,
            // and the user's registration number and type from App.
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"]= "ARCAMSSERVICE";
            request["icno"] = App.regtno;
            request["regType"]= App.usertype;
            RestService rs = new RestService();
            // The call is not awaited. The overlay stays up until OnDataReceived hides it.
            rs.CallService("ARCMAINS", request);
        }
        private async void HandlePdf(string pdf, string filename)
        {
            string extension = "pdf";
            // Throws FormatException if "pdfstring" is not valid Base64; the catch in
            // OnDataReceived does not cover this async void method.
            // So it is caught here and the page's error alert is shown.
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(pdf);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Some Unexpected error occured. Please try again", "Ok");
                return;
            }
            System.IO.Stream pdfstream = new System.IO.MemoryStream(bytes);
            // Cancel, or dismissing the sheet, matches neither branch, so nothing more happens.
            var response = (await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null, "View", "Download"));
            if (response == "View")
            {
                // The App helpers report failure by returning the literal "error". Any other
                // return value is used as the path of the file to open.
                string viewfile = App.ViewFileFromDB(pdfstream, filename, extension);
                if (viewfile == "error")
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                else
                {                    
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(viewfile);
                }
            }
            else if (response == "Download")
            {
                // The overlay covers the save and is hidden only after the user closes the result
                // alert.
                showProgress();
                string saveFile = App.DownloadFileFromDB(pdfstream, filename, extension);
                if (saveFile == "error")
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                else
                    await DisplayAlert("Downloaded", "File has been successfully downloaded.\nPlease check in Storage->GALVAVEL->Documents", "Ok");
                hideProgress();
            }
        }
    }
}

/*
 * Fetches a service record PDF for the current registration number and lets the user view it or
 * save it. The constructor stores the page in a static App field and sends the request.
 * loadDetails shows the loading overlay and posts the request. OnDataReceived hides the overlay,
 * checks r_code and eventTyp, and passes the Base64 pdfstring to HandlePdf. HandlePdf decodes it
 * into memory and offers View or Download through an action sheet.
 */
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Interfaces;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceRecord : ContentPage
    {
        public ServiceRecord()
        {
            InitializeComponent();
            // The page is stored in App before loadDetails sends the request.
            App.ActiveMainLayoutServiceRecord = this;
            loadDetails();
        }

        /// <summary>
        /// The request object carries a fixed service id and event type, plus App.regtno under
        /// icno. CallService is not awaited, so the overlay stays up until hideProgress runs.
        /// </summary>
        public void loadDetails()
        {
            showProgress();
            dynamic sendData = new JObject();
            sendData["srvcID"] = "F200";
            sendData["eventTyp"] = "ARCAMSSERVICE";
            sendData["icno"] = App.regtno;
            new RestService().CallService("SERVICE_RECORD", sendData);
        }

        public async void OnDataReceived(object oj)
        {
            // The overlay is hidden before parsing, so it clears on success, on a failure code and
            // on an exception alike.
            hideProgress();
            try
            {
                JObject data = JObject.Parse(oj.ToString());
                // A missing r_code, eventTyp or pdfstring key throws here and the catch shows the
                // error alert.
                if (data["r_code"].ToString() == "0")
                {
                    // A reply with r_code "0" but a different eventTyp is ignored, with no alert.
                    if (data["eventTyp"].ToString() == "ARCAMSSERVICE")
                    {
                        HandlePdf(data["pdfstring"].ToString(),"sheetroll");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Some Unexpected error occured. Please try again", "Ok");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Some Unexpected error occured. Please try again", "Ok");
            }
        }

        /// <summary>
        /// Re-enables stackMain, which showProgress disables to block input while the overlay is
        /// visible.
        /// </summary>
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

        private async void HandlePdf(string pdf,string filename)
        {
            string extension = "pdf";
            // A pdfstring that is not valid Base64 throws a FormatException; because this method
            // is async void, that exception escapes the caller's try block.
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
            // Only one branch below runs, so the single stream is used at most once.
            Stream pdfstream = new MemoryStream(bytes);
            // Cancel, or any answer other than View or Download, does nothing.
            var answer = await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null, "View", "Download");
            if (answer == "View")
            {
                string filepath = App.ViewFileFromDB(pdfstream, filename,  extension);
                // The App helper reports failure with the string "error" instead of a file path.
                if (filepath == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DependencyService.Get<IOpenFileFromStorage>().OpenFile(filepath);
                }
            }
            else if (answer == "Download")
            {
                // Only the Download branch shows the overlay; View does not.
                showProgress();
                if (App.DownloadFileFromDB(pdfstream, filename, extension) == "error")
                {
                    await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                }
                else
                {
                    await DisplayAlert("Downloaded", "File has been successfully downloaded.\nPlease check in Storage->ARSPARSH->Documents", "Ok");
                }
                // Because both alerts are awaited, the overlay is hidden only after the user
                // closes whichever alert was shown.
                hideProgress();
            }
        }
    }
}

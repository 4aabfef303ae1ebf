/*
 * Shows the attachment of one info item: the constructor sends a request keyed by the item's id,
 * and OnDataReceived reads the reply's rows. Each row holds the base64 content at index 0, a file
 * name at index 1 and a type at index 2. The first row's type picks the path: image types show the
 * first row in img1, PDF offers view or download through HandlePdf, and anything else raises an
 * alert. Every finished path, and every exception, pops the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeLin.Data;
using LormeLin.Interfaces;

namespace LormeLin.Modules.INFO_D
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoAttachmentList : ContentPage
    {
        public InfoAttachmentList(int infoId)
        {
            InitializeComponent();

            // The page is stored on App before the request goes out, so it is already in place
            // when the reply comes back.
            App.ActiveMainLayoutAL = this;

            // Cleared here so that the check after the image loop can tell whether any row was
            // turned into a source.
            img1.Source = null;

            dynamic request = new JObject();

            request["srvcID"] = "F200";
            request["eventTyp"] = "INFO_ATTACHMENT";
            // The id is sent as a JSON number, not a string.
            request["infoID"] = infoId;

            RestService rs = new RestService();
            // Nothing here waits on the reply, so the constructor returns with the image still
            // empty.
            rs.CallService("InfoAttachment", request);
        }

        /// <summary>
        /// Receives the reply to the request sent from the constructor; any exception, including a
        /// missing key or a non-base64 payload, shows a generic error and then pops the page.
        /// </summary>
        public async void OnDataReceived(Object oj)
        {
            try
            {
                JObject jsonObject = JObject.Parse(oj.ToString());

                if (jsonObject["r_code"].ToString() == "0")
                {
                    // Only the first row's type is read, so a reply mixing types is handled as
                    // whatever row 0 says. An empty data_0 throws here and ends in the catch.
                    string attachmentType = jsonObject["r_data"]["data_0"][0][2].ToString();
                    attachmentType = attachmentType.ToUpper();
                    int cnt = jsonObject["r_data"]["data_0"].Count();

                    // For any other echoed event type nothing is shown and the page stays open.
                    if (jsonObject["eventTyp"].ToString() == "INFO_ATTACHMENT")
                    {
                        if (attachmentType == "PNG" || attachmentType == "JPEG" || attachmentType == "JPG" || attachmentType == "GIF")
                        {
                            imageViewer.IsVisible = true;
                            string baseImage = "";
                            // Every row is read, but only row 0 is decoded. With three rows, rows
                            // 1 and 2 are read and then dropped.
                            for(int i = 0; i < cnt; i++)
                            {
                                baseImage = jsonObject["r_data"]["data_0"][i][0].ToString();
                                if (i == 0)
                                {
                                    // A local copy is captured so that the factory always decodes
                                    // row 0, even though baseImage changes on later passes.
                                    string firstImage = baseImage;
                                    // Forms calls this factory when it loads the image, so the
                                    // base64 decoding runs then and gives a new stream each time.
                                    img1.Source = ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(firstImage)));
                                }
                            }

                            if (img1.Source == null)
                            {
                                imageViewer.IsVisible = false;
                                await Navigation.PopAsync();

                                img1.IsVisible = bxv1.IsVisible = false;
                                return;
                            }
                        }
                        else if (jsonObject["r_data"]["data_0"][0][2].ToString().ToUpper() == "PDF")
                        {
                            // The page is popped only once the action sheet and its alerts are done,
                            // so they are raised from the page still on the navigation stack.
                            await HandlePdf(jsonObject["r_data"]["data_0"][0][0].ToString(), jsonObject["r_data"]["data_0"][0][1].ToString());
                            await Navigation.PopAsync();
                            return;
                        }
                        else
                        {
                            await DisplayAlert("Unsupported File Format", "File cannot be displayed !!", "OK");
                            await Navigation.PopAsync();
                            return;
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Attachment", "No attachments", "Ok");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Attachment", "Some error occured", "Try agian");
                await Navigation.PopAsync();
            }
        }

        async Task HandlePdf(string pdf, string filename)
        {
            string extension = "pdf";
            // A payload that is not valid base64 throws here, before the action sheet, and is
            // handled by the caller's catch.
            Byte[] bytes = Convert.FromBase64String(pdf);

            Stream pdfstream = new MemoryStream(bytes);

            // The sheet returns the chosen button's text. Cancel, or dismissing the sheet, matches
            // neither branch, so nothing is done.
            string response = await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null, "View", "Download");

            if (response == "View")
            {
                // The helper signals failure with the literal string "error" instead of a path.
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
            else if (response == "Download")
            {
                // The overlay stays up until the alert below is dismissed, because hideProgress
                // runs only after that await.
                showProgress();

                if (App.DownloadFileFromDB(pdfstream, filename, extension) == "error")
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

        /// <summary>
        /// Hides the loading overlay and stops its spinner.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = false;
            ToProgressBar.IsRunning = false;
        }

        /// <summary>
        /// Turns on the same overlay and also resets its label text.
        /// </summary>
        public void showProgress()
        {
            ForProgress.IsVisible = true;
            ToProgressBar.IsRunning = true;

            lblLoad.Text = "Loading...";
        }
    }
}

/*
 * Lets the user switch between a choice panel and a pension calculator, and fetch PDF documents by
 * id from a REST service, then view or save them. The PDF buttons go through callPDF, which sends
 * a GETPDF request and shows a progress overlay. The reply comes in through OnDataReceived, which
 * hides the overlay and passes the Base64 body to HandlePdf. Panel visibility is shared state:
 * OnGoBack, onPension and OnCalculate each set the same stack flags to pick which view shows.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using LormeLin.Pages;
using LormeLin.Data;
using System.IO;
using LormeLin.Interfaces;

namespace LormeLin.Modules.UPAO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UPAOMain : ContentPage
    {
        public UPAOMain()
        {
            InitializeComponent();
            // Each new page replaces the previous instance stored in App.ActiveMainLayoutUPAO.
            App.ActiveMainLayoutUPAO = this;
        }

        /// <summary>
        /// Returns to the first view, with only the choice panel shown and the back button and all
        /// three calculator panels hidden.
        /// </summary>
        public void OnGoBack(object sender, System.EventArgs e)
        {
            //stackChoice back visible
            stackChoice.IsVisible = true;
            //Go Back invisible
            stackBack.IsVisible = false;
            //Calculator Pension Stack Invisible
            stackPension.IsVisible = false;
            //Calculator outer Pension Stack Invisible
            stackOuter.IsVisible = false;
            //Calculator inner Pension Stack Invisible
            stackInner.IsVisible = false;
        }

        /// <summary>
        /// Shows the calculator input (outer) panel and the back button, and hides the choice
        /// panel; the inner result panel stays hidden until OnCalculate fills it.
        /// </summary>
        public void onPension(object sender, System.EventArgs e)
        {
            //Calculator Pension Stack
            stackPension.IsVisible = true;
            //Calculator outer Pension Stack
            stackOuter.IsVisible = true;
            //Go Back visible
            stackBack.IsVisible = true;
            //Calculator inner Pension Stack
            stackInner.IsVisible = false;
            //grid invisible
            stackChoice.IsVisible = false;
        }

        /// <summary>
        /// This handler and the next two all request the same document, pdf id 12.
        /// </summary>
        public void onProcedureClaim(object sender, System.EventArgs e)
        {
            callPDF(12);
        }
        public  void onDocsRequired(object sender, System.EventArgs e)
        {
            callPDF(12);
        }
        public  void onProcedureNok(object sender, System.EventArgs e)
        {
            callPDF(12);
        }

        /// <summary>
        /// The overlay is hidden before parsing so it clears even when the reply is bad. A reply
        /// reaches HandlePdf only when r_code is "0" and eventTyp is "GETPDF". Any other eventTyp
        /// with code "0" shows the error alert. A nonzero r_code shows nothing. Invalid JSON, or a
        /// missing key whose null indexer result is then called with ToString, throws and is
        /// swallowed by the empty catch.
        /// </summary>
        public void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                JObject result = JObject.Parse(oj.ToString());
                if (result["r_code"].ToString() == "0")
                {
                    if (result["eventTyp"].ToString() == "GETPDF")
                    {                                      
                     HandlePdf(result["pdf"].ToString(), result["filename"].ToString());                       
                    }
                    else
                    {
                        DisplayAlert("Error", "Some error occured", "Ok");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public async void onCAA(object sender, System.EventArgs e)
        {
            // Requests the document with pdf id 13.
            callPDF(13);
        }

        /// <summary>
        /// Fills the inner result panel with three amounts derived from basic pay and disability
        /// percentage, and swaps it in for the input panel.
        /// </summary>
        public void OnCalculate(object sender, System.EventArgs e)
        {
            //for Pension
            double basic_pay;
            double percentageDisability;
            double familyPension;
            double servicePension;
            double disability_pension;

            // An empty or non-numeric field shows the page's error alert instead of a result.
            try
            {
                basic_pay = Convert.ToDouble(txtbasicPay.Text);
                percentageDisability = Convert.ToDouble(txtPcDisability.Text);
            }
            catch (Exception)
            {
                DisplayAlert("Error", "Some error occured", "Ok");
                return;
            }
            // Family pension is 30% and service pension 50% of basic pay; disability pension is
            // 30% of basic pay scaled by the percentage. For example, pay 10000 and disability 50
            // give 3000, 5000 and 0.30*10000*0.5 = 1500.
            familyPension = 0.30 * basic_pay;
            servicePension = 0.50 * basic_pay;
            disability_pension = (0.30 * basic_pay) * (percentageDisability / 100);

            // ToString uses the current culture, so the decimal separator follows device settings.
            txtServicePension.Text = servicePension.ToString();
            txtFamilyPension.Text = familyPension.ToString();
            txtDisabilityPension.Text = disability_pension.ToString();
            //Calculator Pension Stack
            stackPension.IsVisible = true;
            //Calculator inner Pension Stack
            stackInner.IsVisible = true;
            //Calculator outer Pension Stack
            stackOuter.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back navigation; instead the whole MainPage is
            // replaced with a new Dashboard.
            BackButtonPressed();
           
            return true;
        }
        public async Task BackButtonPressed()
        {
            Application.Current.MainPage = new Dashboard();
        }

        private void callPDF(int id)
        {
            dynamic parameters = new JObject();
            // The request names service F200, event GETPDF and the document id; the reply is
            // expected in OnDataReceived.
            parameters["srvcID"] = "F200";
            parameters["eventTyp"] = "GETPDF";
            parameters["REMOTE_ADDR"] = "REMOTE_ADDR";
            parameters["pdf_id"] = id;
            RestService rest = new RestService();
            rest.CallService("UPAO", parameters);
            // The overlay stays up until hideProgress runs, which OnDataReceived does on every
            // reply.
            showProgress();
        }



        public void hideProgress()
        {
            // Hides the overlay and re-enables stackMain, which showProgress disables to block
            // input while waiting.
            ForProgress.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
           
        }
        public void showProgress()
        {
           
            ForProgress.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
        public void showDownloadProgress()
        {
            // Same overlay as showProgress, but labelled "Downloading...".
            ForProgress.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Downloading...";
        }

        private async void HandlePdf(string pdf, string filename)
        {
            //Display PDF file
            var extension = "pdf";

            //Convert base64 to stream
            // Invalid Base64 is caught here: in this async void method it would escape the caller's try.
            byte[] bytes;
            try
            {
                // A bad Base64 string is caught here rather than escaping from this async void
                // method.
                bytes = Convert.FromBase64String(pdf);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Some error occured", "Ok");
                return;
            }
            Stream pdfstream = new MemoryStream(bytes);

                // Cancel or dismissing the sheet matches neither branch below, so nothing happens.
                string action = await DisplayActionSheet("PDF: What would you like to do?", "Cancel", null,
                    new[] { "View", "Download" });

                if (action == "View")
                {
                    // The App helper returns a file path, or the string "error" on failure; the
                    // path is then opened through the platform IOpenFileFromStorage service.
                    var file = App.ViewFileFromDB(pdfstream, filename, extension);
                    if (file == "error")
                    {
                        await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
                    }
                    else
                    {
                        await DependencyService.Get<IOpenFileFromStorage>().OpenFile(file);
                    }
                }
                else if (action == "Download")
                {
                   // The overlay covers the save, and hideProgress runs after either outcome.
                   showProgress();
                    var file = App.DownloadFileFromDB(pdfstream, filename, extension);
                    if (file == "error")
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

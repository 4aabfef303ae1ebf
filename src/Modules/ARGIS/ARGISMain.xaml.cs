/*
 * A Xamarin.Forms page that switches between a tile menu and several sections and sends JSON
 * requests to a REST service under "ARGIS". The constructor sets the balance labels and hides
 * every section. The tile handlers either show the annual statement section and request its data,
 * or request a numbered PDF through callPDF. Each request shows the progress indicator after the
 * call is made, and OnGoBack returns to the menu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Newtonsoft.Json.Linq;
using LormeLin.Data;

namespace LormeLin.Modules.ARGIS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARGISMain : ContentPage
    {
        public ARGISMain()
        {
            InitializeComponent();
            // Storing the instance in App.ActiveMainLayoutARGIS lets other code reach this page.
            App.ActiveMainLayoutARGIS = this;
            // The labels use the current calendar year. In 2024 the opening balance reads 1st of
            // April 2023 and the closing balance reads 31st of March 2024.
            int year = DateTime.Now.Year;
            txtOpenBal.Text = "Opening Balance As On 1st of April " + (year - 1).ToString();
            txtClose.Text= "Closing Balance As On 31st of March " + year.ToString();
            stackNoRecord.IsVisible=stackNoData.IsVisible = false;
            // On opening only the four tiles show; a tile shows its own section.
            stackAnnualStatement.IsVisible = stackHbaUpdate.IsVisible = stackPaymentStatus.IsVisible = emiStatus.IsVisible = stackButtons.IsVisible = stackReport.IsVisible = false;
            hideProgress();
        }
        public void OnGoBack(object sender, EventArgs e)
        {
            // Hides each section and shows only stackChoice, the tile menu.
            stackNoRecord.IsVisible = stackReport.IsVisible = stackAnnualStatement.IsVisible = emiStatus.IsVisible = stackNoData.IsVisible = stackHbaUpdate.IsVisible = stackPaymentStatus.IsVisible = false;
            stackChoice.IsVisible = true;
            hideProgress();
        }
        public void onAnnualSubscription(object sender, EventArgs e)
        {
            
            // The section is shown at once, before any reply to the request arrives.
            stackAnnualStatement.IsVisible = true;
            stackNoRecord.IsVisible = stackChoice.IsVisible = stackPaymentStatus.IsVisible = stackHbaUpdate.IsVisible = emiStatus.IsVisible = false;
            txtRN1.Text = "Regimental Number : "+App.regtno;
            JObject sendData = new JObject();
            // Uses the same srvcID as callPDF, but identifies the member by regtno, tid and uid.
            sendData["srvcID"] = "F200";
            sendData["eventTyp"] = "ARGISANNUALSUB";
            sendData["REMOTE_ADDR"] = "REMOTE_ADDR";
            sendData["icno"] = App.regtno;
            sendData["tid"] = App.tid;
            sendData["uid"] = App.uid;
            RestService srv = new RestService();
            srv.CallService("ARGIS", sendData);
            showProgress();
        }
        public void onFormatClicked(Object sender, EventArgs e) 
        {
            callPDF(1);
        }
        public void onCoverDetails(Object sender, EventArgs e) 
        {
            callPDF(2);
        }
        public void onEDN(Object sender, EventArgs e) 
        {
            callPDF(19);
        }
        public void onDM(Object sender, EventArgs e) 
        {
            callPDF(20);
        }
        public void onComputer(Object sender, EventArgs e) 
        {
            callPDF(21);
        }
        /// <summary>
        /// The id comes from each button handler (1, 2, 19, 20 or 21). It is sent as pdf_id with no
        /// member identifiers.
        /// </summary>
        void callPDF(int id) 
        {
            JObject sendData = new JObject();
            sendData["srvcID"] = "F200";
            sendData["eventTyp"] = "GETPDF";
            sendData["REMOTE_ADDR"] = "REMOTE_ADDR";
            sendData["pdf_id"] = id;
            RestService srv = new RestService();
            srv.CallService("ARGIS", sendData);
            showProgress();
        }
    }
}

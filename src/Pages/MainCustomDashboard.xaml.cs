/*
 * Runs the home dashboard page. It registers itself in App.ActiveMainLayoutDASH, shows GridAR when
 * App.usertype is 3 and GridNormal otherwise, and sends a service request through RestService. The
 * request is built as a dynamic JObject and passed with a label such as VERSION, MAINDASH or FAQ.
 * Tile handlers build a DashboardMenuItem and push a new Dashboard, whose constructor picks the
 * module page from the item's Id. The back button is intercepted and passed to BackButtonPressed.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainCustomDashboard : ContentPage
    {
        /// <summary>
        /// The parameterless form sends GET_VERSION with App.uid under the label VERSION. It does
        /// not call showProgress.
        /// </summary>
        public MainCustomDashboard()
        {
            InitializeComponent();
            // This is a static, app-wide slot, so it always holds whichever MainCustomDashboard
            // was constructed last.
            App.ActiveMainLayoutDASH = this;

            if (App.usertype == 3)
            {
                GridNormal.IsVisible = false;
                GridAR.IsVisible = true;
            }
            else
            {
                GridNormal.IsVisible = true;
                GridAR.IsVisible = false;
            }
            // Using dynamic lets plain strings and numbers be assigned through the indexer, where
            // they are converted to JTokens.
            dynamic param = new JObject();
            param["srvcID"] = "F200";
            param["eventTyp"] = "GET_VERSION";
            param["REMOTE_ADDR"] = "REMOTE_ADDR";
            param["uid"] = App.uid;
            RestService restService = new RestService();
            restService.CallService("VERSION", param);

        }

        /// <summary>
        /// Dashboard uses this form with 16 and 14. It sends GETPDF under the label MAINDASH and
        /// shows progress once the call returns.
        /// </summary>
        public MainCustomDashboard(int id)
        {
            InitializeComponent();
            App.ActiveMainLayoutDASH = this;
            // As in the parameterless constructor, usertype 3 gets GridAR and any other GridNormal.
            if (App.usertype == 3)
            {
                GridNormal.IsVisible = false;
                GridAR.IsVisible = true;
            }
            else
            {
                GridNormal.IsVisible = true;
                GridAR.IsVisible = false;
            }
            dynamic param = new JObject();
            param["srvcID"] = "F200";
            param["eventTyp"] = "GETPDF";
            param["REMOTE_ADDR"] = "REMOTE_ADDR";
            // An int here becomes a JSON number, while callPDF stores the id as a JSON string.
            param["pdf_id"] = id;
            RestService restService = new RestService();
            restService.CallService("MAINDASH", param);
            showProgress();
        }
        
        /// <summary>
        /// Each tile handler pushes a new Dashboard onto this page's navigation stack. Its Id must
        /// match a goToPage case to show a page, and its Title becomes that page's title. PushAsync
        /// is not awaited.
        /// </summary>
        public void onARGIS(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 0;
            item.Title = "ARGIS";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onSYVOLIN(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 1;
            item.Title = "SYVOLIN";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onCPBO(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 2;
            item.Title = "CPBO";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onUPAO(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 3;
            item.Title = "UPAO";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onRECORDS(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 4;
            item.Title = "RECORD BRANCH";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onComplaints(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 5;
            item.Title = "NORMAL GRIEVANCE";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onVigilance(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            // Id 20 lines up with the vigilance case in both Dashboard switches.
            item.Id = 20;
            item.Title = "VIGILANCE GRIEVANCE";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onInfo(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 6;
            item.Title = "INFO/NOTICE DISSEMINATOR";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onInfoOthers(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 19;
            item.Title = "INFO/NOTICE DISS. (OTHERS)";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onDG(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 7;
            item.Title = "DG GRIEVANCE";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onARCADRE(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 8;
            item.Title = "AR-CADRE OFFICERS";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onChangePassword(object sender, EventArgs e)
        {
            DashboardMenuItem item = new DashboardMenuItem();
            item.Id = 9;
            item.Title = "CHANGE PASSWORD";
            item.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(item));
        }

        public void onFAQ(object sender, EventArgs e)
        {
            // The request matches MainCustomDashboard(14) except for the FAQ label and the string
            // id, and this page stays in place.
            callPDF("14");
        }
        private void callPDF(string id) {
            dynamic param = new JObject();
            param["srvcID"] = "F200";
            param["eventTyp"] = "GETPDF";
            param["REMOTE_ADDR"] = "REMOTE_ADDR";
            param["pdf_id"] = id;
            RestService restService = new RestService();
            restService.CallService("FAQ", param);
            showProgress();

        }
        
        /// <summary>
        /// Returning true tells Xamarin.Forms the press is handled, so the default pop never
        /// happens and BackButtonPressed decides what follows.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            return true;
        }

    }
}

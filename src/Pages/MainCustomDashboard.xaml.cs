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
        public MainCustomDashboard()
        {
            InitializeComponent();
            // Registered before the service call so the page is already set as the active
            // dashboard when the response is handled.
            App.ActiveMainLayoutDASH = this;

            // Usertype 3 shows only the GridAR menu; every other value shows GridNormal, so the
            // two grids are never both visible after this constructor.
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
            // The request is sent without awaiting anything here; the constructor returns before
            // the server answers, and the "VERSION" tag passed to CallService selects how the
            // reply is handled.
            dynamic param = new JObject();
            param["srvcID"] = "F200";
            param["eventTyp"] = "GET_VERSION";
            param["REMOTE_ADDR"] = "REMOTE_ADDR";
            param["uid"] = App.uid;
            RestService restService = new RestService();
            restService.CallService("VERSION", param);

        }

        /// <summary>
        /// Opens the dashboard and immediately requests the document with the given id, tagged
        /// "MAINDASH" rather than "FAQ", and shows progress while it loads.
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
            // Sent as a number here, while callPDF sends the id as a string; the JSON token type
            // differs between the two requests.
            param["pdf_id"] = id;
            RestService restService = new RestService();
            restService.CallService("MAINDASH", param);
            // Called after the request is started, so progress appears while the call is
            // outstanding.
            showProgress();
        }
        
        /// <summary>
        /// Each menu handler pushes a Dashboard built from a fresh item; the Id chooses the
        /// section, and the Ids are not consecutive (Vigilance is 20, Info Others is 19).
        /// </summary>
        public void onARGIS(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 0;
            k.Title = "ARGIS";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onSYVOLIN(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 1;
            k.Title = "SYVOLIN";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onCPBO(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 2;
            k.Title = "CPBO";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onUPAO(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 3;
            k.Title = "UPAO";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onRECORDS(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 4;
            k.Title = "RECORD BRANCH";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onComplaints(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 5;
            k.Title = "NORMAL GRIEVANCE";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onVigilance(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 20;
            k.Title = "VIGILANCE GRIEVANCE";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onInfo(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 6;
            k.Title = "INFO/NOTICE DISSEMINATOR";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onInfoOthers(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 19;
            k.Title = "INFO/NOTICE DISS. (OTHERS)";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onDG(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 7;
            k.Title = "DG GRIEVANCE";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onARCADRE(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 8;
            k.Title = "AR-CADRE OFFICERS";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        public void onChangePassword(object sender, EventArgs w)
        {
            DashboardMenuItem k = new DashboardMenuItem();
            k.Id = 9;
            k.Title = "CHANGE PASSWORD";
            k.Colour = "Navy";
            Navigation.PushAsync(new Dashboard(k));
        }

        /// <summary>
        /// The FAQ is fetched as document id "14" through the shared document request.
        /// </summary>
        public void onFAQ(object sender, EventArgs w)
        {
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
        /// Returning true stops the platform from popping or closing this page; BackButtonPressed
        /// decides what happens instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            return true;
        }

    }
}

/*
 * Builds the grievance list page and sends its service requests. The constructor loads the
 * controls, asks the "ListOfGrievanceDG" service for the list, shows the list panel, hides the
 * progress panel and stores the page in App.ActiveMainLayoutLDG. OnListRefresh uses the progress
 * panel's visibility to choose between reloading one grievance's progress and reloading the whole
 * list. Every request carries App.tid, uid and utyp.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.GRIEVANCEDG
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGrievanceDG : ContentPage
    {
        /// <summary>
        /// Holds the gid of the last tapped grievance that was closed and unrated, minus its first
        /// five characters. It is empty until then.
        /// </summary>
        public string rate_gid = "";
        public int str_count;

        protected override void OnAppearing()
        {
            showProgress();
            base.OnAppearing();
            hideProgress();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            showProgress();
            hideProgress();
        }

        public ListGrievanceDG()
        {
            // InitializeComponent has to run first, because the lines after it set visibility on
            // the page's panels.
            InitializeComponent();
            loadGrievanceList();
            panList.IsVisible = true;
            panListViewInner.IsVisible = true;
            panlistProgress.IsVisible = false;
            panlistProgress.IsVisible = false;
            // Keeps this instance in a static App field, so code outside the page can reach the
            // active page.
            App.ActiveMainLayoutLDG = this;
        }

        private void loadGrievanceList()
        {
            dynamic jObject = new JObject();
            jObject["srvcID"] = "F200";
            jObject["eventTyp"] = "LIST_GRIEVANCE_DG";
            jObject["tid"] = App.tid;
            jObject["uid"] = App.uid;
            jObject["utyp"] = App.utyp;
            new RestService().CallService("ListOfGrievanceDG", jObject);
        }

        public void OnLogout(object sender, EventArgs e)
        {
            showProgress();
            // Replacing MainPage drops the whole navigation stack, so the user cannot navigate
            // back to this page after logout.
            Application.Current.MainPage = new NavigationPage(new Login());
            hideProgress();
        }

        public void OnListRefresh(object sender, EventArgs e)
        {
            ListGrievances selectedGrievance = (ListGrievances)this.listGrievances.SelectedItem;
            // The progress panel's visibility picks the mode. In this branch a row must be
            // selected and its gid must have five or more characters, because both are used
            // without a null or length check.
            if (panlistProgress.IsVisible)
            {
                dynamic jObject = new JObject();
                jObject["srvcID"] = "F200";
                jObject["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_DG";
                jObject["tid"] = App.tid;
                jObject["uid"] = App.uid;
                jObject["utyp"] = App.utyp;
                jObject["gid"] = selectedGrievance.gid.Remove(0, 5);
                new RestService().CallService("ListOfGrievanceDG", jObject);
                lblprogressheader.Text = "Grievance Progress (" + selectedGrievance.gid + "-" + selectedGrievance.grievanceDetails + ")";
                hideProgress();
                panlistProgress.IsVisible = true;
                return;
            }
            try
            {
                dynamic jObject = new JObject();
                jObject["srvcID"] = "F200";
                jObject["eventTyp"] = "LIST_GRIEVANCE_DG";
                jObject["tid"] = App.tid;
                jObject["uid"] = App.uid;
                jObject["utyp"] = App.utyp;
                new RestService().CallService("ListOfGrievanceDG", jObject);
                // If the call throws, the empty catch swallows it and hideProgress is skipped.
                hideProgress();
            }
            catch (Exception)
            {
            }
        }

        private StackLayout stackMain;

        private StackLayout panList;

        private StackLayout panListViewInner11;

        private Button btnaddnewgrievance;

        private Button btnrefresh;

        private StackLayout panListViewInner;

        private ListView listGrievances;

        private StackLayout panlistProgress;

        private Label lblprogressheader;

        private ListView listProgress;

        private StackLayout ForProgressBackground;

        private StackLayout ForProgress;

        private ActivityIndicator ToProgressBar;

        private Label lblLoad;
    }
}

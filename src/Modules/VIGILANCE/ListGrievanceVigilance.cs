/*
 * Builds the vigilance grievance list page: the constructor sends a list request through
 * RestService, makes the list panels visible, hides the progress panel and stores the page on
 * App.ActiveMainLayoutLDV. The request carries a fixed service ID and event type plus the user
 * identifiers held on App. OnLogout replaces the whole main page with a Login screen.
 */
using Newtonsoft.Json.Linq;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using System;
using Plugin.Media;
using Xamarin.Forms.Xaml;
using LormeLin.Data;

namespace LormeLin.Modules.VIGILANCE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGrievanceVigilance : ContentPage
    {

        public int str_count;
        public string rate_gid = "";
        //Loading indicator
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

        public ListGrievanceVigilance()
        {

            InitializeComponent();
            // The request is sent before the panels are made visible, and this method gets no
            // result back from the call.
            loadGrievanceList();

            panList.IsVisible = true;
            panListViewInner.IsVisible = true;

            panlistProgress.IsVisible = false;
            panlistProgress.IsVisible = false;

            // Each new instance overwrites this App-wide reference, so it always points to the
            // most recently built list page.
            App.ActiveMainLayoutLDV = this;
        }

        private void loadGrievanceList()
        {
            //create parameters for grievance list service
            dynamic service_data = new JObject();
            service_data["srvcID"] = "F200";
            service_data["eventTyp"] = "LIST_GRIEVANCE_VIGILANCE";
            // These identifiers are read from App statics when the page is built, so they must be
            // set before construction.
            service_data["tid"] = App.tid;
            service_data["uid"] = App.uid;
            service_data["utyp"] = App.utyp;

            //invoke rest service
            new RestService().CallService("ListOfGrievanceVigilance", service_data);

        }

        public void OnLogout(object sender, EventArgs e)
        {
            showProgress();

            // Replacing MainPage drops the current navigation stack, so back navigation cannot
            // return to this page after logout.
            Application.Current.MainPage = new NavigationPage(new Login());

            hideProgress();
        }
    }
}

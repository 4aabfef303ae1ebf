/*
 * Builds a grievance list page that, on construction, sends a LIST_GRIEVANCE request through
 * RestService under the key "ListOfGrievance" and sets the list panels visible while hiding the
 * progress and rating panels. The page then registers itself as App.ActiveMainLayoutL. Logout and
 * back buttons each swap the application's root page for a fresh one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListOfGrievance : ContentPage
    {
        public int str_count;
        public int response;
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
        public string rate_gid = "";
        public ListOfGrievance()
        {
            InitializeComponent();
            img1.Source = null;
            loadGrievanceList();
            panList.IsVisible = true;
            panListViewInner.IsVisible = true;
            panlistProgress.IsVisible = false;
            panNewRating.IsVisible = false;
            // Registration comes last, after every panel has its starting visibility.
            App.ActiveMainLayoutL = this;
        }
        private void loadGrievanceList()
        {
            // Declaring the JObject as dynamic allows assigning plain strings and App values by
            // key.
            dynamic jObject = new JObject();
            jObject["srvcID"] = "F200";
            jObject["eventTyp"] = "LIST_GRIEVANCE";
            // The tid, uid and utyp session values from App are sent with the request.
            jObject["tid"] = App.tid;
            jObject["uid"] = App.uid;
            jObject["utyp"] = App.utyp;
            RestService restService = new RestService();
            restService.CallService("ListOfGrievance", jObject);
        }

        public void OnLogout(object sender, EventArgs e)
        {
            showProgress();
            // Replacing MainPage with a new NavigationPage discards the current navigation stack
            // instead of pushing onto it.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Login());
            hideProgress();
        }
        public void OnBACK(object sender, EventArgs e)
        {
            // This also replaces the root, so the Dashboard starts a new navigation stack.
            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Dashboard());
        }
    }
}

/*
 * Handles two page events: tapping a grievance asks the F200 service for its progress, and the
 * header button either leaves the progress view or opens a new-grievance page. The progress
 * request carries App.tid, App.uid, App.utyp and the grievance id without its first five
 * characters. A replied grievance with no rating also shows the rating panel unless its category
 * is "9".
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeLin.Data;
using LormeLin.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LormeLin.Pages
{
    public partial class ListOfGrievance : ContentPage
    {
        public void OnListItemClicked(object sender, EventArgs e)
        {
            var item = (ListGrievances)listGrievances.SelectedItem;
            // Items with a null or empty gid are ignored.
            if (item.gid != null && item.gid.ToString() != "")
            {

                // A rating of "0" or empty counts as not yet rated.
                if (item.rating == "0" || item.rating == "")
                {
                    if (item.status.ToUpper() == "REPLIED")
                    {
                        // Remove(0, 5) drops the first five characters, so "ABCDE123" becomes
                        // "123"; a gid shorter than five characters makes Remove throw.
                        rate_gid = item.gid.Remove(0, 5);
                        dynamic jsonObj = new JObject();
                        jsonObj["srvcID"] = "F200";
                        jsonObj["eventTyp"] = "LIST_GRIEVANCE_PROGRESS";
                        jsonObj["tid"] = App.tid;
                        jsonObj["uid"] = App.uid;
                        jsonObj["utyp"] = App.utyp;
                        jsonObj["gid"] = item.gid.Remove(0, 5);

                        RestService restService = new RestService();

                        restService.CallService("ListOfGrievance", jsonObj);
                        lblprogressheader.Text = "Grievance Progress (" + item.gid + "-" + item.grievanceDetails + ")";
         
                        if (item.category.ToUpper() != "9")
                        {
                            panNewRating.IsVisible = true;
                        }
                        // Returning here stops the shared code below from hiding the rating panel
                        // and sending a second request.
                        return;
                    }
                }
                // Rated, unreplied or otherwise unrated items never show the rating panel.
                panNewRating.IsVisible = false;
                dynamic progressRequest = new JObject();
                progressRequest["srvcID"] = "F200";
                progressRequest["eventTyp"] = "LIST_GRIEVANCE_PROGRESS";
                progressRequest["tid"] = App.tid;
                progressRequest["uid"] = App.uid;
                progressRequest["utyp"] = App.utyp;
                progressRequest["gid"] = item.gid.Remove(0, 5);

                RestService progressService = new RestService();

                progressService.CallService("ListOfGrievance", progressRequest);
                lblprogressheader.Text = "Grievance Progress (" + item.gid + "-" + item.grievanceDetails + ")";
            }
        }

        public async void OnShowAddNewGrievance(object sender, EventArgs e)
        {
            // The button's text records which view is showing, so its value picks the action.
            if (btnaddnewgrievance.Text == "Back")
            {
                panListViewInner.IsVisible = true;
                panlistProgress.IsVisible = false;
                btnaddnewgrievance.Text = "Add New";
            }
            else if (btnaddnewgrievance.Text == "Back To List")
            {
                panListViewInner.IsVisible = true;
                panlistProgress.IsVisible = false;
                btnaddnewgrievance.Text = "Add New";
                // Unlike plain "Back", this branch also resets the header and reloads the list.
                lblprogressheader.Text = "Grievance Progress";
                OnListRefresh(null, null);
            }
            else
            {
                await Navigation.PushAsync(new NewGrievance());
            }

        }
    }
}

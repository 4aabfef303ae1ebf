/*
 * Handles taps on grievance list rows, the Add New/Back button and the return from rating. Tapping
 * a row with a non-empty gid sends a progress request keyed by that gid minus its first five
 * characters, then updates the progress header. Closed, unrated grievances also store that trimmed
 * id in rate_gid. The add-new button's caption works as page state: the two back captions restore
 * the list view, and any other caption opens a new grievance page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using LormeLin.Data;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
    public partial class ListGrievanceVigilance : ContentPage
    {
        

        public void OnListItemClicked(object sender, EventArgs e)
        {

            ListGrievances lstSelection = (ListGrievances)listGrievances.SelectedItem;
            // The null-conditional check skips a null selection or a null gid, and the second test
            // skips an empty gid.
            if (lstSelection?.gid != null && lstSelection.gid != "")
            {
                // A grievance counts as unrated when rating is "0" or empty, and the status is
                // matched as CLOSED in any letter case.
                if (((lstSelection.rating == "0") || (lstSelection.rating == "")) && (lstSelection.status.ToUpper() == "CLOSED"))
                {
                    // Remove(0, 5) drops the first five characters, so "ABCDE123" becomes "123".
                    // It throws if gid is shorter than five.
                    rate_gid = lstSelection.gid.Remove(0, 5);

                    dynamic progressRequest = new JObject();

                    progressRequest["srvcID"] = "F200";
                    progressRequest["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_VIGILANCE";
                    progressRequest["tid"] = App.tid;
                    progressRequest["uid"] = App.uid;
                    progressRequest["utyp"] = App.utyp;
                    progressRequest["gid"] = lstSelection.gid.Remove(0, 5);

                    new RestService().CallService("ListOfGrievanceVigilance", progressRequest);
                    // The header shows the full, untrimmed gid.
                    this.lblprogressheader.Text = "Grievance Progress (" + lstSelection.gid + "-" + lstSelection.grievanceDetails + ")";

                }
                else
                {
                    // This sends the same request as the closed, unrated branch but leaves
                    // rate_gid unchanged.
                    dynamic progressRequest = new JObject();

                    progressRequest["srvcID"] = "F200";
                    progressRequest["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_VIGILANCE";
                    progressRequest["tid"] = App.tid;
                    progressRequest["uid"] = App.uid;
                    progressRequest["utyp"] = App.utyp;
                    progressRequest["gid"] = lstSelection.gid.Remove(0, 5);

                    new RestService().CallService("ListOfGrievanceVigilance", progressRequest);
                    this.lblprogressheader.Text = "Grievance Progress (" + lstSelection.gid + "-" + lstSelection.grievanceDetails + ")";

                }                

            }
        }

        public async void OnShowAddNewGrievance(object sender, EventArgs e)
        {
            if (this.btnaddnewgrievance.Text == "Back")
            {
                this.panListViewInner.IsVisible = true;
                this.panlistProgress.IsVisible = false;

                this.btnaddnewgrievance.Text = "Add New";
            }
            else if (this.btnaddnewgrievance.Text == "Back To List")
            {
                this.panListViewInner.IsVisible = true;
                this.panlistProgress.IsVisible = false;

                this.btnaddnewgrievance.Text = "Add New";
                this.lblprogressheader.Text = "Grievance Progress";
                // Both arguments are null because this is a direct call, not an event.
                OnListRefresh(null, null);


            }
            else
            {
                await Navigation.PushAsync(new GrievanceVigilance());
            }
        }

        public void OnBackFromRating(object sender, EventArgs e)
        {
            // Only the list panel is shown here; the progress panel's visibility and the button
            // caption are left as they are.
            this.panListViewInner.IsVisible = true;
        }

     

    }
}

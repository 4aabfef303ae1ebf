/*
 * Handles row taps on the grievance list and the Add New/Back button. A tapped row that has a gid
 * sends a LIST_GRIEVANCE_PROGRESS_DG request for that grievance and sets the progress header. The
 * button's own text acts as the page mode: it returns to the list panel, reloads the list, or
 * opens a new GrievanceDG page.
 */
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace LormeLin.Modules.GRIEVANCEDG
{
    public partial class ListGrievanceDG : ContentPage
    {
        public void OnListItemClicked(object sender, EventArgs e)
        {
            // SelectedItem is cast directly, so an item of another type throws here; a null
            // selection, like the placeholder row without a gid, sends nothing.
            var selectedGrievance = (LormeLin.Models.ListGrievances)listGrievances.SelectedItem;
            
            // Null and empty gids are skipped. Any other gid must be at least five characters
            // long, or Remove(0, 5) throws.
            if (selectedGrievance?.gid != null && selectedGrievance.gid!="")
            {

                    // A closed grievance whose rating is "0" or empty is the only case that also
                    // records rate_gid; both branches send the same request. status must be
                    // non-null here, since ToUpper is called on it.
                    if ((selectedGrievance.rating == "0" || selectedGrievance.rating == "") && selectedGrievance.status.ToUpper()=="CLOSED")
                    {

                        // Drops the first five characters, so gid "abcdeF17" becomes "F17". The
                        // service gets that shorter value, while the header below shows the full
                        // gid.
                        rate_gid = selectedGrievance.gid.Remove(0, 5);
                      
                        dynamic progressRequest = new JObject();
                        progressRequest["srvcID"] = "F200";
                        progressRequest["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_DG";
                        progressRequest["tid"] = App.tid;
                        progressRequest["uid"] = App.uid;
                        progressRequest["utyp"] = App.utyp;
                        progressRequest["gid"] = selectedGrievance.gid.Remove(0, 5);
                        new RestService().CallService("ListOfGrievanceDG", progressRequest);
                        lblprogressheader.Text = "Grievance Progress (" + selectedGrievance.gid + "-" + selectedGrievance.grievanceDetails + ")";
                        
                    }
                    else//Grievance Progress
                    {
                       
                        dynamic progressRequest = new JObject();
                        progressRequest["srvcID"] = "F200";
                        progressRequest["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_DG";
                        progressRequest["tid"] = App.tid;
                        progressRequest["uid"] = App.uid;
                        progressRequest["utyp"] = App.utyp;
                        progressRequest["gid"] = selectedGrievance.gid.Remove(0, 5);
                        new RestService().CallService("ListOfGrievanceDG", progressRequest);
                        lblprogressheader.Text = "Grievance Progress (" + selectedGrievance.gid + "-" + selectedGrievance.grievanceDetails + ")";
                    }
                
               
            }
          
        }

        public async void OnShowAddNewGrievance(object sender, EventArgs e)
        {
            // The button text is the page state, so these comparisons are exact and
            // case-sensitive. Any other text, such as "Add New", opens the new grievance page.
            if(btnaddnewgrievance.Text== "Back")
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
               
                lblprogressheader.Text = "Grievance Progress";
                // panlistProgress was hidden just above, so OnListRefresh takes its list branch
                // and reloads the whole list rather than one grievance's progress.
                OnListRefresh(null, null);

            }
            else
            {
                await Navigation.PushAsync(new GrievanceDG());
            }
           
        }
        
        public void OnBackFromRating(object sender, EventArgs e)
        {
            // Only the list panel is shown; the progress panel and the button text stay as they
            // are.
            panListViewInner.IsVisible = true;
        }
    }
}

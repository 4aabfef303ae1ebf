/*
 * Refreshes the grievance page by sending a request to the "F200" service through RestService,
 * using the session values from App. If the progress panel is showing, it asks for the progress of
 * the selected grievance. Otherwise it asks for the whole grievance list.
 */
using Newtonsoft.Json;
using LormeLin.Data;
using LormeLin.Models;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    public partial class ListOfGrievance : ContentPage
    {
        public void OnListRefresh(object sender, EventArgs e)
        {
            // The selected item is read only in the progress branch.
            ListGrievances item = (ListGrievances)listGrievances.SelectedItem;

            if (panlistProgress.IsVisible)
            {
                dynamic parms = new Newtonsoft.Json.Linq.JObject();
                parms["srvcID"]   = "F200";
                parms["eventTyp"] = "LIST_GRIEVANCE_PROGRESS";
                parms["tid"]      = App.tid;
                parms["uid"]      = App.uid;
                parms["utyp"]     = App.utyp;
                // Remove(0, 5) drops the first five characters of gid before sending it, while the
                // header below still shows the full gid.
                parms["gid"]      = item.gid.Remove(0, 5);

                RestService restService = new RestService();
                restService.CallService("ListOfGrievance", parms);

                lblprogressheader.Text = "Grievance Progress (" + item.gid + "-" + item.grievanceDetails + ")";
                hideProgress();
                // The panel is set visible after hideProgress runs, so the progress view stays
                // open after the refresh.
                panlistProgress.IsVisible = true;
            }
            else
            {
                try
                {
                    dynamic parms = new Newtonsoft.Json.Linq.JObject();
                    parms["srvcID"] = "F200";
                    // No gid is sent here, so this request asks for the whole list rather than one
                    // grievance.
                    parms["eventTyp"] = "LIST_GRIEVANCE";
                    parms["tid"] = App.tid;
                    parms["uid"] = App.uid;
                    parms["utyp"] = App.utyp;

                    RestService restService = new RestService();
                    restService.CallService("ListOfGrievance", parms);

                    hideProgress();
                }
                catch (Exception ex)
                {

                }
            }
        }
    }
}

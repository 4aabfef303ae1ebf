/*
 * Refreshes the vigilance grievance page by sending an F200 service request chosen by which panel
 * is showing: the progress of the selected grievance when the progress panel is visible, otherwise
 * the whole grievance list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LormeLin.Data;
using LormeLin.Models;
using Newtonsoft.Json.Linq;

namespace LormeLin.Modules.VIGILANCE
{
	public partial class ListGrievanceVigilance : ContentPage
	{
		public void OnListRefresh(object sender, EventArgs e)
		{
            // SelectedItem may be null; only the progress branch dereferences selectedGrievance.
            ListGrievances selectedGrievance = (ListGrievances)listGrievances.SelectedItem;
            // The progress panel's visibility alone decides which request is sent.
            if (panlistProgress.IsVisible == true)
            {
                dynamic request = new JObject();
                request["srvcID"] = "F200";
                request["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_VIGILANCE";
                request["tid"] = App.tid;
                request["uid"] = App.uid;
                request["utyp"] = App.utyp;
                // Drops the first five characters of gid, so a gid of "GRV-00123" is sent as
                // "00123"; a gid shorter than five characters throws here.
                request["gid"] = selectedGrievance.gid.Remove(0, 5);

                new RestService().CallService("ListOfGrievanceVigilance", request);

                // The header still shows the full gid.
                lblprogressheader.Text = "Grievance Progress (" + selectedGrievance.gid + "-" + selectedGrievance.grievanceDetails + ")";
                hideProgress();
                // Set after hideProgress so the progress panel ends up visible.
                panlistProgress.IsVisible = true;
            }
            else
            {
                // Any exception from this branch is ignored, and hideProgress is then skipped.
                try
                {
                    dynamic request = new JObject();
                    request["srvcID"] = "F200";
                    request["eventTyp"] = "LIST_GRIEVANCE_VIGILANCE";
                    request["tid"] = App.tid;
                    request["uid"] = App.uid;
                    request["utyp"] = App.utyp;

                    new RestService().CallService("ListOfGrievanceVigilance", request);
                    hideProgress();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

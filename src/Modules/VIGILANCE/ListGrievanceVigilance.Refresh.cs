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
		/// <summary>
		/// Refresh handler. Which request is sent depends on whether the progress panel is open:
		/// progress history of the selected complaint, or the user's full complaint list.
		/// </summary>
		public void OnListRefresh(object sender, EventArgs e)
		{
            // SelectedItem may be null; only the progress branch dereferences obj.
            ListGrievances obj = (ListGrievances)listGrievances.SelectedItem;
            if (panlistProgress.IsVisible == true)
            {
                dynamic stuff = new JObject();
                stuff["srvcID"] = "F200";
                stuff["eventTyp"] = "LIST_GRIEVANCE_PROGRESS_VIGILANCE";
                stuff["tid"] = App.tid;
                stuff["uid"] = App.uid;
                stuff["utyp"] = App.utyp;
                // Drops the first five characters of gid before sending; the full gid is still
                // shown in the header. Throws if gid is shorter than five characters.
                stuff["gid"] = obj.gid.Remove(0, 5);

                var _restService = new RestService();
                _restService.CallService("ListOfGrievanceVigilance", stuff);

                lblprogressheader.Text = "Grievance Progress (" + obj.gid + "-" + obj.grievanceDetails + ")";
                hideProgress();
                // Kept visible after hideProgress so the progress view stays open.
                panlistProgress.IsVisible = true;
            }
            else
            {
                // Exceptions from building or sending the list request are swallowed, so a failed
                // refresh leaves the screen unchanged.
                try
                {
                    dynamic stuff = new JObject();
                    stuff["srvcID"] = "F200";
                    stuff["eventTyp"] = "LIST_GRIEVANCE_VIGILANCE";
                    stuff["tid"] = App.tid;
                    stuff["uid"] = App.uid;
                    stuff["utyp"] = App.utyp;

                    var _restService = new RestService();
                    _restService.CallService("ListOfGrievanceVigilance", stuff);
                    hideProgress();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

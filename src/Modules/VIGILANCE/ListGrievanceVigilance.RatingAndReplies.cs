/*
 * Handles one grievance page: it sends a star rating for a grievance, turns JSON replies into rows
 * for either the grievance list or the progress history of one grievance, and switches the loading
 * overlay and back navigation. Replies are routed by their "eventTyp" value. A list reply fills
 * listGrievances and hides panlistProgress. A progress reply fills listProgress, hides
 * panListViewInner and relabels btnaddnewgrievance. Set rate_gid and str_count before calling
 * OnAddNewRating, because the request reads them directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Pages;
using SQLite;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using LormeLin.Models;

namespace LormeLin.Modules.VIGILANCE
{
	public partial class ListGrievanceVigilance : ContentPage
	{
        /// <summary>
        /// Builds the request as a dynamic JObject holding a fixed service code and event type, the
        /// caller identity from the App statics, and the grievance id and rating from the page
        /// fields. The request goes out through RestService, and any result of CallService is not
        /// used here.
        /// </summary>
        public void OnAddNewRating(Object sender, EventArgs e)
        {
            dynamic ratingRequest = new JObject();

            ratingRequest["srvcID"] = "F100";
            ratingRequest["eventTyp"] = "NEW_RATING";
            ratingRequest["tid"] = App.tid;
            ratingRequest["uid"] = App.uid;
            ratingRequest["utyp"] = App.utyp;
            ratingRequest["gid"] = rate_gid;
            ratingRequest["rating"] = str_count;
            new RestService().CallService("ListOfGrievanceDG", ratingRequest);
        }
        public void OnDataReceivedL(object oj)
        {
            try
            {
                // The reply object is turned into a string and parsed again. Any parse failure,
                // missing key or index out of range ends in the outer catch, which leaves the page
                // as it was.
                JObject reply = JObject.Parse(oj.ToString());
                if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE_VIGILANCE")
                {
                    try
                    {
                        JObject rData = JObject.Parse(reply["r_data"].ToString());
                        List<ListGrievances> listData = new List<ListGrievances>();
                        // Each entry of "r_data"."data_0" is a positional array: 0 id, 1
                        // date/time, 2 details, 3 status, 4 authority name, 5 rating. For example,
                        // the row ["G12", "...", "...", "closed", "X", "4"] becomes gid "ID :
                        // G12", status "CLOSED" and a red status colour.
                        int maxRows = reply["r_data"]["data_0"].Count();
                        // An empty array still yields one placeholder row, so the list shows a
                        // message instead of staying blank.
                        if (maxRows == 0)
                        {
                            listData.Add(new ListGrievances()
                            {
                                grievanceType = "No Grievance Found",
                                grievanceDetails = "You have not submitted any grievance yet !!"
                            });
                        }
                        else
                        {
                            for (int i = 0; i < maxRows; i++)
                            {
                                // The status is upper-cased before the comparison, so "closed" and
                                // "Closed" both match and turn red. Any other status is shown in
                                // green. The two branches differ only in statusColor.
                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listData.Add(new ListGrievances()
                                    {
                                        gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(),
                                        date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        authname = reply["r_data"]["data_0"][i][4].ToString(),
                                        statusColor = Color.Red,
                                        rating = reply["r_data"]["data_0"][i][5].ToString(),
                                        grievanceType = "TYPE : VIGILANCE GRIEVANCE",

                                    });
                                }
                                else
                                {
                                    listData.Add(new ListGrievances()
                                    {
                                        gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(),
                                        date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        authname = reply["r_data"]["data_0"][i][4].ToString(),
                                        statusColor = Color.Green,
                                        rating = reply["r_data"]["data_0"][i][5].ToString(),
                                        grievanceType = "TYPE : VIGILANCE GRIEVANCE",

                                    });
                                }
                            }
                        }
                        // Assigning ItemsSource replaces the earlier rows. Hiding panlistProgress
                        // returns the page to the list view.
                        listGrievances.ItemsSource = listData;
                        panlistProgress.IsVisible = false;
                    }
                    catch (Exception eo)
                    {
                    }

                }
                else if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE_PROGRESS_VIGILANCE")
                {
                    try
                    {
                        JObject rData = JObject.Parse(reply["r_data"].ToString());
                        List<ListGrievancesProgress> listData = new List<ListGrievancesProgress>();
                        // Progress rows use a different column order: 0 authority name, 1
                        // date/time, 2 remarks, 3 status. They carry no id or rating.
                        int maxRows = reply["r_data"]["data_0"].Count();
                        if (maxRows == 0)
                        {
                            // The placeholder leaves authname, datetime and status empty, so only
                            // the remarks text is visible.
                            listData.Add(new ListGrievancesProgress()
                            {
                                authname = "",
                                datetime = "",
                                statusremarks = "No Action Taken Till Date !!",
                                status = ""
                            });
                        }
                        else
                        {
                            for (int i = 0; i < maxRows; i++)
                            {
                                // Same case-insensitive rule as the list: "CLOSED" gives red, and
                                // everything else gives green.
                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listData.Add(new ListGrievancesProgress()
                                    {
                                        authname = reply["r_data"]["data_0"][i][0].ToString(),
                                        datetime = "DATE / TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        statusremarks = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        statusColor = Color.Red,
                                    });
                                }
                                else
                                {
                                    listData.Add(new ListGrievancesProgress()
                                    {
                                        authname = reply["r_data"]["data_0"][i][0].ToString(),
                                        datetime = "DATE / TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        statusremarks = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        statusColor = Color.Green,
                                    });
                                }
                            }
                        }
                        // Swaps the visible panels from the list to the progress history and
                        // relabels the add button, so the page now shows one grievance's actions.
                        listProgress.ItemsSource = listData;
                        panListViewInner.IsVisible = false;
                        panlistProgress.IsVisible = true;
                        btnaddnewgrievance.Text = "Back To List";

                    }
                    catch (Exception eo)
                    {
                    }
                }
                else
                {
                // Any other event type shows the raw "r_data" text in an alert. The alert is not
                // awaited.
                DisplayAlert("Main Layout", reply["r_data"].ToString(), "Ok");
               }
            }
            catch (Exception ex)
            {
               
            }
        }
        /// <summary>
        /// Undoes showProgress. The chained assignment hides the overlay and its background
        /// together, and re-enabling stackMain lets the user interact with the page again.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        /// <summary>
        /// Same as showProgress apart from the label text.
        /// </summary>
        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Downloading...";
        }
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }
        /// <summary>
        /// Returning true consumes the hardware back press. Instead of popping a page,
        /// BackButtonPressed swaps the app's main page. That method contains no await, so the call
        /// finishes before this returns.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            BackButtonPressed();
            return true;
        }

        /// <summary>
        /// Replacing App.Current.MainPage with a new Dashboard discards this page's navigation
        /// history instead of going back through it.
        /// </summary>
        public async Task BackButtonPressed()
        {
            App.Current.MainPage = new Dashboard();
        }
        /// <summary>
        /// Unlike the back button, this pushes Dashboard onto the existing navigation stack. As
        /// async void, it cannot be awaited by callers, and any exception from PushAsync is not
        /// returned to them.
        /// </summary>
        public async void gotoDashboard()
        {
            await Navigation.PushAsync(new Dashboard());
        }
    }
}

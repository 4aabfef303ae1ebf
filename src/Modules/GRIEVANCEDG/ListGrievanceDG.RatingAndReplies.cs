using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeLin.Data;
using LormeLin.Models;
using LormeLin.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace LormeLin.Modules.GRIEVANCEDG
{
    public partial class ListGrievanceDG : ContentPage
    {
        /// <summary>
        /// Sends the rating for the complaint in rate_gid with the star count in str_count; both
        /// must be set before this runs.
        /// </summary>
        public void OnAddNewRating(object sender, EventArgs e)
        {
            dynamic jsonRPC = new JObject();
            jsonRPC["srvcID"] = "F100";
            jsonRPC["eventTyp"] = "NEW_RATING";
            jsonRPC["tid"] = App.tid;
            jsonRPC["uid"] = App.uid;
            jsonRPC["utyp"] = App.utyp;
            jsonRPC["gid"] = rate_gid;
            jsonRPC["rating"] = str_count;
            var proc = new RestService();
            // The reply is not read here.
            proc.CallService("ListOfGrievanceDG", jsonRPC);
        }

        public void OnDataReceivedL(object oj)
        {       
            // Parse or lookup failures are swallowed here, so a malformed reply leaves the page as
            // it was with no message.
            try
            {
                var jsonR = JObject.Parse(oj.ToString());

                // Both list event types share this branch, so either reply fills the same list
                // view.
                if (jsonR["eventTyp"].ToString() == "LIST_GRIEVANCE_DG" || jsonR["eventTyp"].ToString() == "LIST_GRIEVANCE")
                {
                    try
                    {
                        var DataJson = JObject.Parse(jsonR["r_data"].ToString());
                        List<ListGrievances> listData = new List<ListGrievances>();

                        if (jsonR["r_data"]["data_0"].Count() == 0)
                        {
                            // An empty data_0 still yields one placeholder item so the list shows
                            // a message instead of staying blank; this item has no gid, status or
                            // rating.
                            listData.Add(new ListGrievances { grievanceType = "No Grievance Found", grievanceDetails = "You have not submitted any grievance yet !!" });
                        }
                        else
                        {
                            for (int i = 0; i < jsonR["r_data"]["data_0"].Count(); i++)
                            {
                                // The status text is upper-cased before comparing, so "Closed" or
                                // "closed" from the server also gets the red colour; every other
                                // status is shown green.
                                if (jsonR["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    // Row columns are read by position: 0 id, 1 date/time, 2
                                    // details, 3 status, 4 authority, 5 rating, 6 type. A row with
                                    // fewer than seven entries throws, and the catch below drops
                                    // the whole list without updating the view.
                                    listData.Add(new ListGrievances { gid = "ID : " + jsonR["r_data"]["data_0"][i][0].ToString(), date = "DATE/TIME : " + jsonR["r_data"]["data_0"][i][1].ToString(), grievanceDetails = jsonR["r_data"]["data_0"][i][2].ToString(), status = jsonR["r_data"]["data_0"][i][3].ToString().ToUpper(), authname = jsonR["r_data"]["data_0"][i][4].ToString(), statusColor = Color.Red, rating = jsonR["r_data"]["data_0"][i][5].ToString(), grievanceType = "TYPE : " + jsonR["r_data"]["data_0"][i][6].ToString() });
                                }

                                else
                                {
                                    listData.Add(new ListGrievances { gid = "ID : " + jsonR["r_data"]["data_0"][i][0].ToString(), date = "DATE/TIME : " + jsonR["r_data"]["data_0"][i][1].ToString(), grievanceDetails = jsonR["r_data"]["data_0"][i][2].ToString(), status = jsonR["r_data"]["data_0"][i][3].ToString().ToUpper(), authname = jsonR["r_data"]["data_0"][i][4].ToString(), statusColor = Color.Green, rating = jsonR["r_data"]["data_0"][i][5].ToString(), grievanceType = "TYPE : " + jsonR["r_data"]["data_0"][i][6].ToString() });
                                }
                            }
                        }

                        listGrievances.ItemsSource = listData;
                        panlistProgress.IsVisible = false;

                    }
                    catch (Exception)
                    {
                    }
                }

                else if (jsonR["eventTyp"].ToString() == "LIST_GRIEVANCE_PROGRESS_DG")
                {
                    try
                    {

                        var DataJson = JObject.Parse(jsonR["r_data"].ToString());         

                        List<ListGrievancesProgress> listData = new List<ListGrievancesProgress>();

                        if (jsonR["r_data"]["data_0"].Count() == 0)
                        {
                            listData.Add(new ListGrievancesProgress { authname ="" , datetime= "" , statusremarks = "No Action Taken Till Date !!" , status = ""});                            
                        }
                        else
                        {
                            for (int i = 0; i < jsonR["r_data"]["data_0"].Count(); i++)
                            {
                                // Progress rows use a different column order from the list: 0
                                // authority, 1 date/time, 2 remarks, 3 status.
                                if (jsonR["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listData.Add(new ListGrievancesProgress { authname = jsonR["r_data"]["data_0"][i][0].ToString(), datetime = "DATE/TIME : " + jsonR["r_data"]["data_0"][i][1].ToString(), statusremarks = jsonR["r_data"]["data_0"][i][2].ToString(), status = jsonR["r_data"]["data_0"][i][3].ToString().ToUpper(), statusColor = Color.Red });
                                }

                                else
                                {
                                    listData.Add(new ListGrievancesProgress { authname = jsonR["r_data"]["data_0"][i][0].ToString(), datetime = "DATE/TIME : " + jsonR["r_data"]["data_0"][i][1].ToString(), statusremarks = jsonR["r_data"]["data_0"][i][2].ToString(), status = jsonR["r_data"]["data_0"][i][3].ToString().ToUpper(), statusColor = Color.Green });
                                }
                            }
                        }

                        listProgress.ItemsSource = listData;
                        // Swapping panels here turns the page into the history view; the button
                        // text changes so the same button reads as a way back.
                        panListViewInner.IsVisible = false;
                        panlistProgress.IsVisible = true;

                        btnaddnewgrievance.Text = "Back To List";    
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Any event type not handled above has its r_data shown as raw text in an
                    // alert.
                    DisplayAlert("Main Layout", jsonR["r_data"].ToString(), "Ok");
                }


            }
            catch (Exception)
            {

            }


        }

        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            // Disabling stackMain blocks input while the overlay is visible; hideProgress turns it
            // back on.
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

        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            // Returning true stops the platform's default back navigation, so back always replaces
            // the root page with the dashboard instead of popping.
            return true;
        }

        public async Task BackButtonPressed()
        {
            // Replacing MainPage discards the current navigation stack.
            Application.Current.MainPage = new Dashboard();
        }

        public async void gotoLogin()
        {
            await Navigation.PushAsync(new Dashboard());
        }
    }
}

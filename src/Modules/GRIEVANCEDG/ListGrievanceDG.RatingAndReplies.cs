/*
 * Sends a star rating for a grievance and turns JSON replies into either the grievance list or one
 * grievance's progress history. OnAddNewRating builds a request from the App session values plus
 * the page fields rate_gid and str_count, and hands it to RestService.CallService. OnDataReceivedL
 * branches on the reply's eventTyp, reads r_data.data_0 as rows of positional arrays, binds them
 * to listGrievances or listProgress, and switches which panel is visible. The remaining helpers
 * show or hide a loading overlay and handle the hardware back button.
 */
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
        public void OnAddNewRating(object sender, EventArgs e)
        {
            // rate_gid and str_count must already hold the chosen grievance and star count,
            // because they are copied into the request as they stand.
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
                // A reply with malformed JSON or a missing eventTyp throws here, and the outer
                // catch swallows it, so the page stays unchanged with no message.
                var reply = JObject.Parse(oj.ToString());

                if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE_DG" || reply["eventTyp"].ToString() == "LIST_GRIEVANCE")
                {
                    try
                    {
                        var rData = JObject.Parse(reply["r_data"].ToString());
                        List<ListGrievances> listData = new List<ListGrievances>();

                        // An empty data_0 array produces one placeholder row instead of an empty
                        // list. If data_0 is missing, Count throws, and the inner catch leaves the
                        // old ItemsSource in place.
                        if (reply["r_data"]["data_0"].Count() == 0)
                        {
                            listData.Add(new ListGrievances { grievanceType = "No Grievance Found", grievanceDetails = "You have not submitted any grievance yet !!" });
                        }
                        else
                        {
                            // Each row is a positional array: 0 id, 1 date/time, 2 details, 3
                            // status, 4 authority name, 5 rating, 6 type. For example,
                            // ["12","01-01 10:00","Leak","closed","Ward","4","Water"] becomes gid
                            // "ID : 12", status "CLOSED" and grievanceType "TYPE : Water".
                            for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                            {
                                // The status is uppercased before the comparison, so "closed" or
                                // "Closed" also matches and gets Red. Every other status gets
                                // Green.
                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listData.Add(new ListGrievances { gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(), date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(), grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(), status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(), authname = reply["r_data"]["data_0"][i][4].ToString(), statusColor = Color.Red, rating = reply["r_data"]["data_0"][i][5].ToString(), grievanceType = "TYPE : " + reply["r_data"]["data_0"][i][6].ToString() });
                                }

                                else
                                {
                                    listData.Add(new ListGrievances { gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(), date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(), grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(), status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(), authname = reply["r_data"]["data_0"][i][4].ToString(), statusColor = Color.Green, rating = reply["r_data"]["data_0"][i][5].ToString(), grievanceType = "TYPE : " + reply["r_data"]["data_0"][i][6].ToString() });
                                }
                            }
                        }

                        // Once the list is bound, the progress panel is hidden so that only the
                        // list remains visible.
                        listGrievances.ItemsSource = listData;
                        panlistProgress.IsVisible = false;

                    }
                    catch (Exception)
                    {
                    }
                }

                else if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE_PROGRESS_DG")
                {
                    try
                    {

                        var rData = JObject.Parse(reply["r_data"].ToString());         

                        List<ListGrievancesProgress> listData = new List<ListGrievancesProgress>();

                        if (reply["r_data"]["data_0"].Count() == 0)
                        {
                            // The placeholder leaves statusColor at its default because no status
                            // is shown.
                            listData.Add(new ListGrievancesProgress { authname ="" , datetime= "" , statusremarks = "No Action Taken Till Date !!" , status = ""});                            
                        }
                        else
                        {
                            // Progress rows have only four positional columns: 0 authority name, 1
                            // date/time, 2 remarks, 3 status. Index 0 here is the authority, not
                            // the grievance id as in the list branch.
                            for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                            {
                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listData.Add(new ListGrievancesProgress { authname = reply["r_data"]["data_0"][i][0].ToString(), datetime = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(), statusremarks = reply["r_data"]["data_0"][i][2].ToString(), status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(), statusColor = Color.Red });
                                }

                                else
                                {
                                    listData.Add(new ListGrievancesProgress { authname = reply["r_data"]["data_0"][i][0].ToString(), datetime = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(), statusremarks = reply["r_data"]["data_0"][i][2].ToString(), status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(), statusColor = Color.Green });
                                }
                            }
                        }

                        // The panels are swapped so that the progress view replaces the inner list
                        // view.
                        listProgress.ItemsSource = listData;
                        panListViewInner.IsVisible = false;
                        panlistProgress.IsVisible = true;

                        // The button is relabelled while the progress view is showing. Any code
                        // that checks this text depends on the exact string "Back To List".
                        btnaddnewgrievance.Text = "Back To List";    
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Any other eventTyp shows the raw r_data text in an alert. The alert is not
                    // awaited, so the method returns immediately.
                    DisplayAlert("Main Layout", reply["r_data"].ToString(), "Ok");
                }


            }
            catch (Exception)
            {

            }


        }

        public void hideProgress()
        {
            // This undoes showProgress and showDownloadProgress: it hides both overlay layers,
            // stops the spinner and re-enables stackMain.
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        public void showDownloadProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            // The only difference from showProgress is this label text.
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
            // Returning true marks the back press as handled, so the platform does not pop the
            // page itself. BackButtonPressed is started without being awaited.
            BackButtonPressed();
            return true;
        }

        public async Task BackButtonPressed()
        {
            // Replacing MainPage discards the current navigation stack instead of popping this
            // page.
            Application.Current.MainPage = new Dashboard();
        }

        public async void gotoDashboard()
        {
            // Unlike BackButtonPressed, this pushes the Dashboard on top of the stack, so this
            // page stays beneath it.
            await Navigation.PushAsync(new Dashboard());
        }
    }
}

/*
 * Handles the grievance list page's rating panel, server replies, progress overlay and navigation.
 * Tapping one of two images sets response to 4 or 2, and OnAddNewRating sends that value in a
 * NEW_RATING request through Data.RestService, tagged "ListOfGrievance". OnDataReceivedL parses
 * each reply and branches on eventTyp: LIST_GRIEVANCE fills the grievance list,
 * LIST_GRIEVANCE_PROGRESS fills the progress list, NEW_RATING shows the server message and asks
 * for the list again, and any other type is shown as an alert. The show and hide methods toggle
 * one shared overlay that disables stackMain while it is visible.
 */
using Newtonsoft.Json.Linq;
using Plugin.LocalNotifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    public partial class ListOfGrievance : ContentPage
    {

        public void OnAddNewRating(object sender, EventArgs e)
        {

            // A zero response means neither image has set a value, so nothing is sent and the
            // overlay is not shown.
            if (response == 0)
            {

                DisplayAlert("RESPONSE MISSING", "Kindly give your response before submitting.", "OK");

            }
            else
            {

                // The overlay disables stackMain, which blocks a second submit while this request
                // is pending.
                showProgress();

                dynamic sendrequest = new JObject();
                sendrequest["srvcID"] = "F100";
                sendrequest["eventTyp"] = "NEW_RATING";
                sendrequest["tid"] = App.tid;
                sendrequest["uid"] = App.uid;
                sendrequest["utyp"] = App.utyp;
                // rate_gid must already hold the id of the grievance being rated when submit is
                // tapped.
                sendrequest["gid"] = rate_gid;
                // The value here is 4 or 2 when it comes from OnTapImages.
                sendrequest["rating"] = response;

                Data.RestService restService = new Data.RestService();
                restService.CallService("ListOfGrievance", sendrequest);


            }



        }

        /// <summary>
        /// Swaps both image sources so only the tapped image shows as selected. img1 maps to 4 and
        /// img2 to 2. Any other sender changes nothing.
        /// </summary>
        public void OnTapImages(object sender, EventArgs e)
        {
            if (sender == img1)
            {
                img1.Source = "Yes1.png";
                img2.Source = "No0.png";
                response = 4;
            }
            else if (sender == img2)
            {
                img1.Source = "Yes0.png";
                img2.Source = "No1.png";
                response = 2;
            }

        }


        /// <summary>
        /// The outer catch swallows every error. A malformed reply is dropped silently, and an
        /// overlay that is already showing stays up.
        /// </summary>
        public void OnDataReceivedL(Object oj)
        {


            try
            {
                var reply = JObject.Parse(oj.ToString());
                // If eventTyp is missing, the lookup returns null and ToString throws. The outer
                // catch absorbs this.
                if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE")
                {

                    try
                    {

                        // JObject.Parse throws when r_data is not a JSON object, so the view is
                        // left untouched before any list is built.
                        var dataInLoop = JObject.Parse(reply["r_data"].ToString());

                        List<Models.ListGrievances> listOfGrievances = new List<Models.ListGrievances>();


                        // An empty data_0 yields one placeholder row, so the list never renders
                        // blank.
                        if (reply["r_data"]["data_0"].Count() == 0)
                        {
                            listOfGrievances.Add(new Models.ListGrievances
                            {
                                grievanceType = "No Grievance Found",
                                grievanceDetails = "You have not submitted any grievance yet !!"
                            });
                        }
                        else
                        {
                            // Each row is a positional array: 0 id, 1 date, 2 details, 3 status, 4
                            // authname, 5 rating, 6 category, 7 type, and 8 is read into atth. A
                            // row with fewer than nine items throws at index 8, and the whole list
                            // update is abandoned.
                            for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                            {
                                string atth = reply["r_data"]["data_0"][i][8].ToString();


                                // Status is upper-cased before the check, so "replied" becomes
                                // "REPLIED" and is coloured red, as is CLOSED. Every other status
                                // is green.
                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "REPLIED" || reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    // gid gets the "ID : " display prefix, while btnID keeps the
                                    // bare id.
                                    listOfGrievances.Add(new Models.ListGrievances
                                    {
                                        gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(),
                                        date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        authname = reply["r_data"]["data_0"][i][4].ToString(),
                                        statusColor = Color.Red,
                                        rating = reply["r_data"]["data_0"][i][5].ToString(),
                                        category = reply["r_data"]["data_0"][i][6].ToString(),
                                        grievanceType = "TYPE : " + reply["r_data"]["data_0"][i][7].ToString(),
                                        btnID = reply["r_data"]["data_0"][i][0].ToString()

                                    });
                                }
                                else
                                {
                                    listOfGrievances.Add(new Models.ListGrievances
                                    {
                                        gid = "ID : " + reply["r_data"]["data_0"][i][0].ToString(),
                                        date = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        grievanceDetails = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        authname = reply["r_data"]["data_0"][i][4].ToString(),
                                        statusColor = Color.Green,
                                        rating = reply["r_data"]["data_0"][i][5].ToString(),
                                        category = reply["r_data"]["data_0"][i][6].ToString(),
                                        grievanceType = "TYPE : " + reply["r_data"]["data_0"][i][7].ToString(),
                                        btnID = reply["r_data"]["data_0"][i][0].ToString()
                                    });
                                }
                            }
                        }

                        // The first entry is a header row of column titles, so data_1 rows start
                        // at index 1 of this list.
                        List<Models.ListGrievancesClosed> listOfGrievancesClosed = new List<Models.ListGrievancesClosed>();

                        listOfGrievancesClosed.Add(new Models.ListGrievancesClosed
                        {
                            gid = "",
                            date = "Date Time",
                            grievanceDetails = "Details",
                            authname = "Auth Name",
                            status = "Status"
                        });

                        // Only indexes 0 to 4 of each data_1 row are read. A missing data_1 throws
                        // and skips the assignments below.
                        for (var ij = 0; ij < reply["r_data"]["data_1"].Count(); ij++)
                        {

                            listOfGrievancesClosed.Add(new Models.ListGrievancesClosed
                            {
                                gid = reply["r_data"]["data_1"][ij][0].ToString(),
                                date = reply["r_data"]["data_1"][ij][1].ToString(),
                                grievanceDetails = reply["r_data"]["data_1"][ij][2].ToString(),
                                status = reply["r_data"]["data_1"][ij][3].ToString(),
                                authname = reply["r_data"]["data_1"][ij][4].ToString()
                            });
                        }


                        // The views are only updated after every row has parsed, so any failure
                        // above leaves the previous list showing.
                        listGrievances.ItemsSource = listOfGrievances;
                        panlistProgress.IsVisible = false;
                        panNewRating.IsVisible = false;
                    }
                    catch (Exception ex)
                    {

                    }

                }
                else if (reply["eventTyp"].ToString() == "LIST_GRIEVANCE_PROGRESS")
                {
                    try
                    {
                        var dataInLoop = JObject.Parse(reply["r_data"].ToString());

                        List<Models.ListGrievancesProgress> listOfGrievanceProgress = new List<Models.ListGrievancesProgress>();

                        // An empty data_0 shows a single "No Action Taken" row instead of an empty
                        // list.
                        if (reply["r_data"]["data_0"].Count() == 0)
                        {

                            listOfGrievanceProgress.Add(new Models.ListGrievancesProgress
                            {
                                authname = "",
                                datetime = "",
                                statusremarks = "No Action Taken Till Date !!",
                                status = ""
                            });


                        }
                        else
                        {
                            // Progress rows are positional: 0 authname, 1 time, 2 remarks, 3
                            // status. They use the same red and green rule as the grievance list.
                            for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                            {

                                if (reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "REPLIED" || reply["r_data"]["data_0"][i][3].ToString().ToUpper() == "CLOSED")
                                {
                                    listOfGrievanceProgress.Add(new Models.ListGrievancesProgress
                                    {
                                        authname = reply["r_data"]["data_0"][i][0].ToString(),
                                        datetime = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        statusremarks = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        statusColor = Color.Red

                                    });
                                }
                                else
                                {
                                    listOfGrievanceProgress.Add(new Models.ListGrievancesProgress
                                    {
                                        authname = reply["r_data"]["data_0"][i][0].ToString(),
                                        datetime = "DATE/TIME : " + reply["r_data"]["data_0"][i][1].ToString(),
                                        statusremarks = reply["r_data"]["data_0"][i][2].ToString(),
                                        status = reply["r_data"]["data_0"][i][3].ToString().ToUpper(),
                                        statusColor = Color.Green
                                    });
                                }
                            }
                        }

                        // Replaces the inner list panel with the progress panel and relabels
                        // btnaddnewgrievance as "Back To List".
                        listProgress.ItemsSource = listOfGrievanceProgress;
                        panListViewInner.IsVisible = false;
                        panlistProgress.IsVisible = true;
                        btnaddnewgrievance.Text = "Back To List";
                    }
                    catch (Exception ex)
                    {

                    }

                }
                else if (reply["eventTyp"].ToString() == "NEW_RATING")
                { 

                    try
                    {
                        // The spinner started in OnAddNewRating is stopped here, or by a reply
                        // with another eventTyp. If the rating reply never comes, the page stays
                        // disabled.
                        hideProgress();
                        panNewRating.IsVisible = false;

                        // DisplayAlert is not awaited, so the reload request below is sent while
                        // the alert is still open.
                        DisplayAlert("ALERT", reply["r_data"].ToString(), "OK");
                        panListViewInner.IsVisible = true;

                        // Sends a LIST_GRIEVANCE request with srvcID F200 and no gid, so the list
                        // is reloaded after rating.
                        dynamic sendrequest = new JObject();
                        sendrequest["srvcID"] = "F200";
                        sendrequest["eventTyp"] = "LIST_GRIEVANCE";
                        sendrequest["tid"] = App.tid;
                        sendrequest["uid"] = App.uid;
                        sendrequest["utyp"] = App.utyp;

                        Data.RestService restService = new Data.RestService();
                        restService.CallService("ListOfGrievance", sendrequest);
                    }
                    catch (Exception ex)
                    {

                    }

                }
                else
                {
                    // For an unrecognised eventTyp, the overlay is cleared and the raw r_data is
                    // shown to the user.
                    hideProgress();
                    DisplayAlert("Main Layout", reply["r_data"].ToString(), "Ok");
                }
            }
            catch (Exception exception)
            {
            }

        }

        /// <summary>
        /// Reverses both show methods, hiding the overlay and re-enabling stackMain.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }
        /// <summary>
        /// Identical to showProgress except for the label text.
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
        /// Returning true consumes the hardware back press, so the default pop does not happen.
        /// </summary>
        protected override bool OnBackButtonPressed()

        {


            // Not awaited. The body contains no await, so the MainPage swap finishes before this
            // returns.
            BackButtonPressed();

            return true;
        }
        public async Task BackButtonPressed()
        {

            // Replaces the root page with a new Dashboard, which discards this page's navigation
            // stack.
            Application.Current.MainPage = new Dashboard();


        }

        public async void gotoDashboard()
        {
            // Pushes the Dashboard onto the current stack, so unlike the back button this leaves
            // this page underneath it.
            await Navigation.PushAsync(new Dashboard());
        }

        private void OnViewAttachment(object sender, EventArgs e)
        {
            // The cast throws if sender is not a Button. A null CommandParameter throws on
            // ToString.
            var grievanceId = ((Button)sender).CommandParameter.ToString();
            Navigation.PushAsync(new GrievanceAttachment(grievanceId));
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // Hides both the rating panel and the inner list panel.
            panNewRating.IsVisible = false;
            panListViewInner.IsVisible = false;

        }
    }
}

/*
 * Fetches the signed-in citizen's group-loan data from a web service and shows it on the page.
 * Each method builds an anonymous request from town, office and citizen values in
 * Application.Current.Properties, turns on a busy overlay, posts the request, then branches on the
 * JSON reply's status field (0, 1, 2 or anything else). GetloanData fills loanPicker with loan
 * type names. Choosing one runs Handle_PickerChanged, which fetches the list again, finds the
 * registration number for the chosen name and passes it to getFilterData, which queries a second
 * service and fills the detail fields. GetEmiStatus uses the group-loans service with another
 * query ID to set the registration label, and every method's finally block clears the overlay on
 * all exit paths.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using LormeLin.Data;
using Xamarin.Forms.Xaml;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Internals;

namespace LormeLin.Modules.ARGIS
{
    public partial class ARGISMain : ContentPage
    {
        #region Variables
        /// <summary>
        /// Each method sets this to 1 whenever a reply has status 1. As an int field it starts at
        /// 0, and nothing in this file sets it any other way.
        /// </summary>
        int nDataFound;
        #endregion
        #region PageLoad
        #endregion

        #region Page_Back
        /// <summary>
        /// Asks for confirmation before leaving the page. Choosing "No" returns and leaves the page
        /// as it is.
        /// </summary>
        public async void Page_MainDashboard_Back(System.Object sender, System.EventArgs e)
        {
            // DisplayAlert returns true only when the accept button, "Yes", is tapped.
            var result = await this.DisplayAlert("Confirm Exit", "Do you want to exit?", "Yes", "No");
            if (result)
            {
                // Back to the dashboard, as the hardware back does.
                if (Application.Current.MainPage != null)
                    await BackButtonPressed();
            }
            else
            {
                return;
            }
        }
        #endregion

        #region GetLoanData
        /// <summary>
        /// This is async void, so callers cannot await it and no exception leaves it; every failure
        /// ends in an alert from the catch block. It requests the loan list with query TAG_APP_01
        /// and fills the picker that Handle_PickerChanged reacts to.
        /// </summary>
        public async void GetloanData()
        {
            try
            {
                // Application.Current.Properties is a dictionary, so a missing key throws here.
                // Building the request inside the try block means the catch reports that as well.
                var param = new
                {
                    QueryId = ConstValues.TAG_APP_01,
                    Town_Code = Application.Current.Properties[ConstValues.KEY_TOWNCODE],
                    Office_Code = Application.Current.Properties[ConstValues.KEY_OFFICECODE],
                    forApp_STR_FIELD5 = Application.Current.Properties[ConstValues.KEY_CITIZENID],
                    forApp_STR_FIELD6 = Application.Current.Properties[ConstValues.KEY_ULCODE],
                };
                // Busy state: the spinner runs and the loading label shows. ForProgressBackground
                // stops being input-transparent, so it catches taps and blocks the page underneath
                // until the finally block restores it.
                ToProgressBar.IsRunning = true;
                lblLoad.IsVisible = true;
                ForProgressBackground.InputTransparent = false;
                ForProgress.InputTransparent = true;

                // A new client is made for each call. If the three-minute timeout passes,
                // PostAsync throws, and the catch shows that exception's message.
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromMinutes(3);

                HttpResponseMessage response = new HttpResponseMessage();
                RestService objRestService = new RestService();

                response = await client.PostAsync(ConstValues.WEBSERVICE_SVCURL + ConstValues.SVC_GETARGISGROUPLOANS, objRestService.strGetContent(param));
                // The reply is read in full by now, so the client and its connection are released here.
                client.Dispose();
                JToken joResponse;

                // A non-success HTTP status skips parsing entirely and shows the generic fetch
                // error.
                if (response.IsSuccessStatusCode == true)
                {
                    // JObject.Parse throws on a body that is not a JSON object, and that error
                    // goes to the catch. The response is disposed only after its body has been
                    // read as a string.
                    joResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    response.Dispose();
                    // The status token must be present and numeric, or the int cast throws. Status
                    // 0 changes nothing here, so the picker keeps whatever items it already had.
                    if ((int)joResponse[ConstValues.KEY_STATUS] == 0)
                    {

                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 1)
                    {
                        nDataFound = 1;
                        // The result array holds one row per loan. Each row's loan type name
                        // becomes a picker item, and Handle_PickerChanged later looks up the same
                        // rows by that name.
                        var dtHBAInfo = (JArray)joResponse[ConstValues.KEY_RESULT];
                        var dtARGISImage = (JArray)joResponse["extra1"];

                        var loanTypes = new List<string>();

                        // Names are added in reply order and duplicates are kept. If two loans
                        // share a type name, the picker shows it twice, and Handle_PickerChanged
                        // resolves both entries to the first matching row.
                        for (var i = 0; i < dtHBAInfo.Count; i++)
                        {
                            var loantype = dtHBAInfo[i][ConstValues.KEY_LOANTYPENAME].ToString();
                            loanTypes.Add(loantype);
                        }
                        // Assigning ItemsSource replaces all of the picker's earlier items with
                        // this list.
                        loanPicker.ItemsSource = loanTypes;
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 2)
                    {
                        // Status 2 carries a message from the server, which is shown as it is.
                        var message_Error = (string)joResponse[ConstValues.KEY_MESSAGE];
                        await DisplayAlert(ConstValues.TAG_ALERT, message_Error, "Try Again");
                        return;
                    }
                    else
                    {
                        // Any status other than 0, 1 or 2 shows the generic fetch error.
                        await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, ConstValues.TAG_BTN_TRYAGAIN);
                        return;
                    }
                }
                else
                {
                    await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, ConstValues.TAG_BTN_TRYAGAIN);
                    return;
                }
            }
            catch (Exception e)
            {
                // Catches failed property lookups, network errors, timeouts, parse errors and
                // failed casts alike, and shows only the exception message.
                await DisplayAlert(ConstValues.TAG_ERROR, e.Message.ToString(), ConstValues.TAG_BTN_OK);
            }
            finally
            {
                // The finally block also runs after each early return above, so the spinner stops
                // and the page accepts input again on every path.
                ToProgressBar.IsRunning = false;
                lblLoad.IsVisible = false;
                ForProgressBackground.InputTransparent = true;
                ForProgress.InputTransparent = true;
            }
        }
        #endregion

        #region GetEmiStatus
        /// <summary>
        /// Posts to the same group-loans service as GetloanData, but with query TAG_APP_07 and
        /// without the UL code. A successful reply sets the registration number label.
        /// </summary>
        public async void GetEmiStatus()
        {
            try
            {
                var param = new
                {
                    QueryId = ConstValues.TAG_APP_07,
                    Town_Code = Application.Current.Properties[ConstValues.KEY_TOWNCODE],
                    Office_Code = Application.Current.Properties[ConstValues.KEY_OFFICECODE],
                    forApp_STR_FIELD5 = Application.Current.Properties[ConstValues.KEY_CITIZENID],
                };

                ToProgressBar.IsRunning = true;
                lblLoad.IsVisible = true;
                ForProgressBackground.InputTransparent = false;
                ForProgress.InputTransparent = true;

                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromMinutes(3);

                HttpResponseMessage response = new HttpResponseMessage();
                RestService objRestService = new RestService();

                response = await client.PostAsync(ConstValues.WEBSERVICE_SVCURL + ConstValues.SVC_GETARGISGROUPLOANS, objRestService.strGetContent(param));
                client.Dispose();
                JToken joResponse;

                if (response.IsSuccessStatusCode == true)
                {
                    joResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    response.Dispose();
                    // Status 0 is treated as missing KYC and shows that alert.
                    if ((int)joResponse[ConstValues.KEY_STATUS] == 0)
                    {
                        await DisplayAlert("NO KYC", "No KYC", "OK");
                        return;
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 1)
                    {
                        nDataFound = 1;
                        var dtEMIStatus = (JArray)joResponse[ConstValues.KEY_RESULT];

                        // An empty result hides the button stack and shows the no-record stack
                        // instead.
                        if (dtEMIStatus.Count == 0)
                        {
                            await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, ConstValues.TAG_BTN_OK);
                            stackButtons.IsVisible = false;
                            stackNoRecord.IsVisible = true;
                            return;
                        }
                        else
                        {
                            // Rows are checked in order. The first row with an empty Ci_Id stops
                            // the loop with the KYC alert, and the label keeps any value set by
                            // earlier rows. Otherwise each row overwrites the label. For example,
                            // rows A and B with Ci_Id set leave B's Vch_Regnno on the label, while
                            // row A followed by a row with an empty Ci_Id leaves A's number and
                            // shows the alert.
                            for (var i = 0; i < dtEMIStatus.Count; i++)
                            {
                                if (dtEMIStatus[i]["Ci_Id"].ToString() == "")
                                {
                                    await DisplayAlert("NO KYC", "No KYC", "OK");
                                    return;
                                }
                                else
                                {
                                    emistatusRegNo.Text = dtEMIStatus[i]["Vch_Regnno"].ToString();
                                }
                            }
                        }
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 2)
                    {
                        var message_Error = (string)joResponse[ConstValues.KEY_MESSAGE];
                        await DisplayAlert(ConstValues.TAG_ALERT, message_Error, "Try Again");
                        return;
                    }
                    else
                    {
                        await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, ConstValues.TAG_BTN_TRYAGAIN);
                        return;
                    }
                }
                else
                {
                    await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, ConstValues.TAG_BTN_TRYAGAIN);
                    return;
                }
            }
            catch (Exception e)
            {
                await DisplayAlert(ConstValues.TAG_ERROR, e.Message.ToString(), ConstValues.TAG_BTN_OK);
            }
            finally
            {
                ToProgressBar.IsRunning = false;
                lblLoad.IsVisible = false;
                ForProgressBackground.InputTransparent = true;
                ForProgress.InputTransparent = true;
            }
        }
        #endregion

        #region GetFilterData
        /// <summary>
        /// Loads the detail for one registration number. It sends query TAG_APP_06, TAG_VCH0005 and
        /// regNo to the ARGIS data service. Handle_PickerChanged supplies regNo from the row that
        /// matches the chosen loan name.
        /// </summary>
        public async void getFilterData(string regNo)
        {
            try
            {
                var param = new
                {
                    QueryId = ConstValues.TAG_APP_06,
                    Town_Code = Application.Current.Properties[ConstValues.KEY_TOWNCODE],
                    Office_Code = Application.Current.Properties[ConstValues.KEY_OFFICECODE],
                    forApp_STR_FIELD1 = ConstValues.TAG_VCH0005,
                    forApp_STR_FIELD2 = regNo,
                };

                ToProgressBar.IsRunning = true;
                lblLoad.IsVisible = true;
                ForProgressBackground.InputTransparent = false;
                ForProgress.InputTransparent = true;

                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromMinutes(3);

                HttpResponseMessage response = new HttpResponseMessage();
                RestService objRestService = new RestService();

                response = await client.PostAsync(ConstValues.WEBSERVICE_SVCURL + ConstValues.SVC_GETARGISDATA , objRestService.strGetContent(param));
                client.Dispose();
                JToken joResponse;

                if (response.IsSuccessStatusCode == true)
                {
                    joResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    response.Dispose();
                    // Here status 0 means no record. It hides the button stack and shows the
                    // no-record stack, as an empty result does in GetEmiStatus.
                    if ((int)joResponse[ConstValues.KEY_STATUS] == 0)
                    {
                        await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, ConstValues.TAG_BTN_OK);
                        stackButtons.IsVisible = false;
                        stackNoRecord.IsVisible = true;
                        return;
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 1)
                    {
                        nDataFound = 1;
                        var dtHBAInfo = (JArray)joResponse[ConstValues.KEY_RESULT];

                        // An empty result hides the report, all ten grids and the annual statement
                        // before returning. The finally block then resets the busy overlay again.
                        if (dtHBAInfo.Count == 0)
                        {
                            await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, ConstValues.TAG_BTN_OK);
                            stackReport.IsVisible = false;
                            stackGrid1.IsVisible = false;
                            stackGrid2.IsVisible = false;
                            stackGrid3.IsVisible = false;
                            stackGrid4.IsVisible = false;
                            stackGrid5.IsVisible = false;
                            stackGrid6.IsVisible = false;
                            stackGrid7.IsVisible = false;
                            stackGrid8.IsVisible = false;
                            stackGrid9.IsVisible = false;
                            stackGrid10.IsVisible = false;
                            stackAnnualStatement.IsVisible = false;
                            stackReport.IsVisible = false;
                            ToProgressBar.IsRunning = false;
                            lblLoad.IsVisible = false;
                            ForProgressBackground.InputTransparent = true;
                            ForProgress.InputTransparent = true;
                            return;
                        }
                        else
                        {
                            // Each row fills one of two field groups. Rows whose Vch_Filepath is
                            // "0001" or "0002" hide the report and grids and fill the four balance
                            // fields from STR_FIELD1 to STR_FIELD4, and all other rows fill the
                            // four loan fields. Later rows of the same kind overwrite earlier
                            // ones. For example, rows loan X, a "0001" row and loan Y leave Y in
                            // the loan fields and the "0001" row's values in the balance fields.
                            for (var i = 0; i < dtHBAInfo.Count; i++)
                            {
                                if (dtHBAInfo[i]["Vch_Filepath"].ToString() == "0001" || dtHBAInfo[i]["Vch_Filepath"].ToString() == "0002")
                                {
                                    stackReport.IsVisible = false;
                                    stackGrid1.IsVisible = false;
                                    stackGrid2.IsVisible = false;
                                    stackGrid3.IsVisible = false;
                                    stackGrid4.IsVisible = false;
                                    stackGrid5.IsVisible = false;
                                    stackGrid6.IsVisible = false;
                                    stackGrid7.IsVisible = false;
                                    stackGrid8.IsVisible = false;
                                    stackGrid9.IsVisible = false;
                                    stackGrid10.IsVisible = false;

                                    txtOpeningBalance.Text = dtHBAInfo[i]["STR_FIELD1"].ToString();
                                    txtSavingC.Text = dtHBAInfo[i]["STR_FIELD2"].ToString();
                                    txtInterest.Text = dtHBAInfo[i]["STR_FIELD3"].ToString();
                                    txtClosingBalance.Text = dtHBAInfo[i]["STR_FIELD4"].ToString();
                                }
                                else
                                {
                                    txtTypeOfLoan.Text = dtHBAInfo[i]["Vch_FieldName"].ToString();
                                    txtTotalAmount.Text = dtHBAInfo[i]["Vch_amt"].ToString();
                                    txtAmtReceived.Text = dtHBAInfo[i]["Dec_FieldContent"].ToString();
                                    txtAmtbalance.Text = dtHBAInfo[i]["dec_Caption1"].ToString();
                                }
                            }
                        }
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 2)
                    {
                        // Status 2 shows the server's own message.
                        var message_Error = (string)joResponse[ConstValues.KEY_MESSAGE];
                        await DisplayAlert(ConstValues.TAG_ALERT, message_Error, "Try Again");
                        return;
                    }
                    else
                    {
                        // In this method an unknown status reports no record, not the fetch error
                        // that GetloanData shows.
                        await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, "Try Again");
                        return;
                    }
                }
                else
                {
                    // A failed HTTP status shows the generic fetch error.
                    await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, "Try Again");
                    return;
                }
            }
            catch (Exception e)
            {
                await DisplayAlert(ConstValues.TAG_ERROR, e.Message.ToString(), ConstValues.TAG_BTN_OK);
            }
            finally
            {
                ToProgressBar.IsRunning = false;
                lblLoad.IsVisible = false;
                ForProgressBackground.InputTransparent = true;
                ForProgress.InputTransparent = true;
            }
        }
        #endregion

        #region Picker
        /// <summary>
        /// Runs whenever the picker's selection index changes. It looks up the selected loan's
        /// registration number and passes it to getFilterData.
        /// </summary>
        private async void Handle_PickerChanged(object sender, System.EventArgs e)
        {
            // Fetches the loan list again with the same query and fields as GetloanData, so the
            // chosen name is matched against the current reply, not the one that filled the
            // picker.
            try
            {
                var param = new
                {
                    QueryId = ConstValues.TAG_APP_01,
                    Town_Code = Application.Current.Properties[ConstValues.KEY_TOWNCODE],
                    Office_Code = Application.Current.Properties[ConstValues.KEY_OFFICECODE],
                    forApp_STR_FIELD5= Application.Current.Properties[ConstValues.KEY_CITIZENID],
                    forApp_STR_FIELD6 = Application.Current.Properties[ConstValues.KEY_ULCODE],
                };

                ToProgressBar.IsRunning = true;
                lblLoad.IsVisible = true;
                ForProgressBackground.InputTransparent = false;
                ForProgress.InputTransparent = true;

                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromMinutes(3);

                HttpResponseMessage response = new HttpResponseMessage();
                RestService objRestService = new RestService();

                response = await client.PostAsync(ConstValues.WEBSERVICE_SVCURL + ConstValues.SVC_GETARGISGROUPLOANS , objRestService.strGetContent(param));
                client.Dispose();
                JToken joResponse;

                if (response.IsSuccessStatusCode == true)
                {
                    joResponse = JObject.Parse(await response.Content.ReadAsStringAsync());
                    response.Dispose();
                    // Status 0 shows a fixed error alert and does not call getFilterData.
                    if ((int)joResponse[ConstValues.KEY_STATUS] == 0)
                    {
                        await DisplayAlert("Error", "No Data1", "OK");
                        return;
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 1)
                    {
                        nDataFound = 1;
                        var dtHBAInfo = (JArray)joResponse[ConstValues.KEY_RESULT];
                        // An empty list hides the button stack, shows the no-record stack and ends
                        // without a lookup.
                        if (dtHBAInfo.Count == 0)
                        {
                            await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, ConstValues.TAG_BTN_OK);
                            stackButtons.IsVisible = false;
                            stackNoRecord.IsVisible = true;
                            return;
                        }

                        // If no item is selected, SelectedItem is null and ToString throws; the
                        // catch then shows that message.
                        string selectedName = loanPicker.SelectedItem.ToString();
                        // If several loans share the selected type name, only the first match is
                        // used. If none match, indexing matchingLoans[0] below throws, and the catch
                        // shows the exception message.
                        var matchingLoans = dtHBAInfo.Where(x => x[ConstValues.KEY_LOANTYPENAME].ToString().Equals(selectedName)).Select(t => t).ToList();
                        // The registration number is read from the first matching row. That row is
                        // the same one GetloanData listed first under this name.
                        var regNo = matchingLoans[0][ConstValues.KEY_REGNO].ToString();
                        // This call is not awaited. getFilterData is async void, so it returns at
                        // its first await, then shows its own errors and resets the overlay in its
                        // own finally block.
                        getFilterData(regNo);
                    }
                    else if ((int)joResponse[ConstValues.KEY_STATUS] == 2)
                    {
                        var message_Error = (string)joResponse[ConstValues.KEY_MESSAGE];
                        await DisplayAlert(ConstValues.TAG_ALERT, message_Error, "Try Again");
                        return;
                    }
                    else
                    {
                        await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.NO_RECORD_FOUND, "Try Again");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert(ConstValues.TAG_ALERT, ConstValues.FETCH_ERROR, "Try Again");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Every error from the lookup steps above ends here, including a selection with no
                // matching row, and only its message is shown.
                await DisplayAlert(ConstValues.TAG_ERROR, ex.Message.ToString(), ConstValues.TAG_BTN_OK);
            }
            finally
            {
                // The busy overlay is reset on every exit path, including each early return above.
                ToProgressBar.IsRunning = false;
                lblLoad.IsVisible = false;
                ForProgressBackground.InputTransparent = true;
                ForProgress.InputTransparent = true;
            }
        }
        #endregion

    }
}

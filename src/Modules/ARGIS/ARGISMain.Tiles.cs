/*
 * Handles taps on the ARGIS tiles by switching which panel of the page is visible and labelling it
 * with the user's regimental number from App. The payment-status and HBA-update handlers then
 * build a JObject request that differs only in its event type, pass it to RestService.CallService
 * under "ARGIS", and call showProgress. The EMI handler fills a loan-type picker and sends no
 * request.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using Newtonsoft.Json;


namespace LormeLin.Modules.ARGIS
{
	public partial class ARGISMain : ContentPage
	{
        public void onPaymentStatus(object sender, EventArgs e)
        {
            stackPaymentStatus.IsVisible = true;
            // The chained assignment sets every other panel to false, so only this tile's panel
            // stays visible.
            stackChoice.IsVisible = stackAnnualStatement.IsVisible = stackNoRecord.IsVisible = stackHbaUpdate.IsVisible = emiStatus.IsVisible = false;
            txtRN2.Text = "Regimental Number : " + App.regtno;

            // icno carries the regimental number, and tid and uid come from App.
            dynamic request = new JObject
                {
                    ["srvcID"] = "F200",
                    ["eventTyp"] = "ARGISPAYMENTSTATUS",
                    ["REMOTE_ADDR"] = "REMOTE_ADDR",
                    ["icno"] = App.regtno,
                    ["tid"] = App.tid,
                    ["uid"] = App.uid
                };
            RestService restService = new RestService();
            // showProgress is called only after CallService returns.
            restService.CallService("ARGIS", request);
            showProgress();
        }

        public void onHbaUpdate(object sender, EventArgs e)
        {
            stackHbaUpdate.IsVisible = true;
            stackChoice.IsVisible = stackPaymentStatus.IsVisible = stackAnnualStatement.IsVisible = stackNoRecord.IsVisible = emiStatus.IsVisible = false;

            txtRN3.Text = "Regimental Number : " + App.regtno;

            dynamic request = new JObject
                 {
                     ["srvcID"] = "F200",
                     ["eventTyp"] = "HBA_UPDATE",
                     ["REMOTE_ADDR"] = "REMOTE_ADDR",
                     ["icno"] = App.regtno,
                     ["tid"] = App.tid,
                     ["uid"] = App.uid
                 };
            RestService restService = new RestService();
            restService.CallService("ARGIS", request);
            showProgress();
        }

        //emistatus
        public void onEmiStatus(object sender, EventArgs e)
        {
            emistatusRegNo.Text = "Regimental Number: " + App.regtno;
            // A new list replaces the picker's items on each tap.
            loanPicker.ItemsSource = new List<string> { "HBA", "CAR", "TWO WHEELER", "MARRIAGE", "EDUCATION" };
            // Only this handler also shows stackButtons.
            emiStatus.IsVisible = stackButtons.IsVisible = true;
            stackChoice.IsVisible = stackAnnualStatement.IsVisible = stackNoRecord.IsVisible = stackPaymentStatus.IsVisible = stackHbaUpdate.IsVisible = false;
        }
        
        public void onDisplayNavigationDrawer(object sender, EventArgs e)
        {
        }
        
    }
}

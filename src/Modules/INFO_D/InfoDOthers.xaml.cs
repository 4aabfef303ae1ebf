/*
 * Shows a list of information messages loaded from a remote service, and opens a message's
 * attachment list when it is tapped. The constructor stores the page in a static field on App,
 * then sends a LOAD_INFO_D_OTHERS request. OnDataReceived parses a JSON reply into
 * InfoDessiminator items and binds them to the list. A non-zero result code or any exception while
 * handling the reply shows a "No Data" alert. The hardware back button is overridden to push a
 * Dashboard and then empty the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
using LormeLin.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.INFO_D
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDOthers : ContentPage
    {

        public InfoDOthers()
        {
            InitializeComponent();
           
            App.ActiveMainLayoutInfoDOthers = this;
            populateList();
            infoDList.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var info = (InfoDessiminator)e.SelectedItem;
                await Navigation.PushAsync(new InfoAttachmentList(info.info_id));
                // Clearing the selection lets the same row be tapped again, since ItemSelected
                // fires only when the selection changes.
                infoDList.SelectedItem = null;
            };
        }

        public void populateList()
        {
            dynamic msg =new JObject();

            msg["srvcID"] = "F200";
            msg["eventTyp"] = "LOAD_INFO_D_OTHERS";

            RestService sc = new RestService();
            sc.CallService("InfoDOthers", msg);
        }

        public async void OnDataReceived(object oj)
        {
            try
            {
                var jsonObject = JObject.Parse(oj.ToString());
                // A result code of "0" means success. Any other code shows the alert and then
                // replaces the app's main page with a new Dashboard wrapped in a NavigationPage.
                if (jsonObject["r_code"].ToString() == "0")
                {
                    List<InfoDessiminator> infoD = new List<InfoDessiminator>();
                    if (jsonObject["eventTyp"].ToString() == "LOAD_INFO_D_OTHERS")
                    {
                        // Each row of data_0 is read by position: index 0 is the date, 1 the
                        // details, 2 the giver and 3 the numeric id. The id field is the 1-based
                        // row position, so the third row gets 3. A non-numeric value at index 3
                        // throws and falls into the catch.
                        for (int i = 0; i < jsonObject["r_data"]["data_0"].Count(); i++)
                        {
                            infoD.Add(new InfoDessiminator()
                            {

                                info_id = int.Parse(jsonObject["r_data"]["data_0"][i][3].ToString()),
                                info_date = "Date: " + (jsonObject["r_data"]["data_0"][i][0]).ToString(),
                                info_details = (jsonObject["r_data"]["data_0"][i][1]).ToString(),
                                info_giver = "Message by: " + (jsonObject["r_data"]["data_0"][i][2]).ToString(),
                                id = i+1
                            });

                        }
                    }

                    // This runs even when eventTyp does not match, and then binds an empty list.
                    infoDList.ItemsSource = infoD;

                }
                else
                {
                    await DisplayAlert("No Data", "There is no message at the moment", "Ok");
                  
                    Application.Current.MainPage = new NavigationPage(new Dashboard());
                }
            }
            catch (Exception)
            {

                await DisplayAlert("No Data", "There is no message at the moment", "Ok");
            }
        }

        protected override bool OnBackButtonPressed()
        {
           
            BackButtonPressed();
            // Returning true suppresses the default back navigation. BackButtonPressed is started
            // without being awaited.
            return true;
        }
      

        public async Task BackButtonPressed()
        {
            
            gotoDashboard();
            // ToList copies the stack first, because RemovePage changes the stack while it is
            // being enumerated.
            foreach (var item in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(item);
            }
        }

        public async void gotoDashboard()
        {
            await Navigation.PushAsync(new Dashboard());
        }
    }
}

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeLin.Data;
using System.Collections.Generic;
using LormeLin.Models;
using LormeLin.Pages;

namespace LormeLin.Modules.INFO_D
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class INFODMain : ContentPage
    {
        public INFODMain()
        {
            InitializeComponent();
            // Registered as the active layout before the request so the reply can find this page.
            App.ActiveMainLayoutI = this;
            populateList();

            // The selection is cleared after each tap so the same card can be opened again; the
            // clearing raises the event once more with no item.
            infoDList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                InfoDessiminator selectedItem = (InfoDessiminator)e.SelectedItem;
                Navigation.PushAsync(
                    new InfoAttachmentList(selectedItem.info_id)
                    );
                infoDList.SelectedItem = null;
            };
        }

        public void populateList()
        {
            dynamic Data = new JObject();
            Data["srvcID"] = "F200";
            Data["eventTyp"] = "LOAD_INFO_D";

            RestService _client = new RestService();
            // The reply is not returned here; it arrives later through OnDataReceived.
            _client.CallService("InfoD", Data);

        }

        public async void OnDataReceived(Object oj)
        {
            try
            {
                JObject jsonObject = JObject.Parse(oj.ToString());

                string r_code = jsonObject["r_code"].ToString();

                if (r_code == "0")
                {
                    List<InfoDessiminator> infoD = new List<InfoDessiminator>();

                    string req_type = jsonObject["eventTyp"].ToString();

                    if (req_type == "LOAD_INFO_D")
                    {
                        var data = jsonObject["r_data"]["data_0"];
                        // data arrived full inside a list..

                        for (int i = 0; i < data.Count(); i++)
                        {
                            // Row layout by index: [0] date, [1] details, [2] sender, [3]
                            // attachment id; int.Parse throws on a non-numeric or out-of-range
                            // id, which discards the whole list.
                            infoD.Add(new InfoDessiminator
                            {
                                info_id = int.Parse(jsonObject["r_data"]["data_0"][i][3].ToString()),
                                info_date = "Date: " + jsonObject["r_data"]["data_0"][i][0].ToString(),
                                info_details = jsonObject["r_data"]["data_0"][i][1].ToString(),
                                info_giver = "Message by: " + jsonObject["r_data"]["data_0"][i][2].ToString(),
                                id = i + 1
                            }) ;
                        }

                    }
                    
                    // Replaces the XAML binding with a fresh list; an r_code of "0" with another
                    // eventTyp shows an empty list.
                    infoDList.ItemsSource = infoD;
                }
                else
                {
                    await DisplayAlert("No Data", "There is no message at the moment", "Ok");
                    // The alert is awaited, so the page swap runs once it is dismissed.
                    Application.Current.MainPage = new NavigationPage(new Dashboard());
                    // if there is no data it goes back to the dashboard
                }

            }
            catch(Exception e)
            {

                await DisplayAlert("No Data", "There is no message at the moment", "Ok");
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Always return true as we don't want back button click as per requirement.
             BackButtonPressed();
             // Returning true stops the default back navigation; the dashboard replaces the page
             // instead.
             return true;
        }
        public async Task BackButtonPressed()
        {
            // Unlike the no-data path, the dashboard is set without a NavigationPage wrapper.
            Application.Current.MainPage = new Dashboard();
        }
    }
}

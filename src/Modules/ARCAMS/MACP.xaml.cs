/*
 * Requests this page's records for App.regtno and lists them in infoDList. The constructor stores
 * the page in App.ActiveMainLayoutMACP and then calls loadDetails, which shows the loading overlay
 * and sends the request. OnDataReceived takes the reply text, hides the overlay and fills the
 * list. stackMain stays disabled from showProgress until hideProgress runs.
 */
namespace LormeLin.Modules.ARCAMS {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MACP : global::Xamarin.Forms.ContentPage {
		
		public MACP () 
		{
			this.InitializeComponent ();
			
			App.ActiveMainLayoutMACP = this;
			loadDetails();
	
		}
		public void loadDetails()
		{
			showProgress();
			dynamic request = new Newtonsoft.Json.Linq.JObject();
			request["srvcID"] = "F200";
			request["eventTyp"] = "ARCAMSMACP";
			request["regtlno"] = App.regtno;
			
			LormeLin.Data.RestService rest = new LormeLin.Data.RestService();
			rest.CallService("MACP", request);
		}

		public void OnDataReceived(object oj)
		{
			hideProgress();

			try
			{ 
				var reply = Newtonsoft.Json.Linq.JObject.Parse(oj.ToString());
				List<LormeLin.Models.MacpAcp> list = new List<LormeLin.Models.MacpAcp>();

				// Only an r_code of "0" counts as success; any other code shows an alert and pops
				// the page.
				if (reply["r_code"].ToString() == "0")
				{
					if (reply["r_data"]["data_0"].Count() ==0)
					{
						DisplayAlert("No Data", "No record found", "Ok");
						Navigation.PopAsync();
					}
					else
					{
						// Row columns are read by position: 0 to Type, 1 to dt_grnt, 2 to ptO2 and
						// 3 to Remarks. A blank date or remark becomes "NA".
						for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
						{
							string Rmks = "NA";
							string datVal = "NA";
							if (reply["r_data"]["data_0"][i][3].ToString() != "")
							{
								Rmks = reply["r_data"]["data_0"][i][3].ToString();
							}
							if (reply["r_data"]["data_0"][i][1].ToString() != "")
							{
								// A string that fails to parse throws here and is handled by the
								// catch.
								datVal = DateTime.Parse(reply["r_data"]["data_0"][i][1].ToString()).ToString("dd-MM-yyyy");
							}
							list.Add(new LormeLin.Models.MacpAcp
							{
								Type = reply["r_data"]["data_0"][i][0].ToString(),
								dt_grnt = datVal,
								ptO2 = reply["r_data"]["data_0"][i][2].ToString(),
								Remarks = Rmks
							});
						}
						infoDList.ItemsSource = list;
					}
				}
				else
				{
					DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
					Navigation.PopAsync();
				}
			}
			catch(Exception er)
			{
				// Here the page only shows an alert; unlike the other failure paths, it is not
				// popped.
				DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
			}
		}

		public void hideProgress()
		{
			ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
			stackMain.IsEnabled = true;
			ToProgressBar.IsRunning = false;
		}
		public void showProgress()
		{
			ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
			stackMain.IsEnabled = false;
			ToProgressBar.IsRunning = true;
			lblLoad.Text = "Loading...";
		}
	}
}

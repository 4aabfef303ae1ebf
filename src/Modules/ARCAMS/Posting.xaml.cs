/*
 * Loads the posting history for the registration number in App.regtno and shows it in infoDList.
 * The constructor stores the page in App.ActiveMainLayoutPosting, then calls loadDetails, which
 * shows the progress overlay and sends an F200 request. OnDataReceived later gets the reply as
 * text, hides the overlay, turns each row into a PostingProfile and binds the list. An empty reply
 * or a nonzero r_code shows an alert and leaves the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using LormeLin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.ARCAMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Posting : ContentPage
    {
        public Posting()
        {
            InitializeComponent();
            // Set before loadDetails, so the page is already stored in App when the request goes
            // out.
            App.ActiveMainLayoutPosting = this;
            loadDetails();
        }

        public void loadDetails()
        {
            // The overlay stays up and stackMain stays disabled until OnDataReceived calls
            // hideProgress.
            showProgress();
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "ARCAMSPOSTING";
            request["regtlno"] = App.regtno;

            Data.RestService rss = new Data.RestService();
            rss.CallService("POSTING_PROFILE", request);

        }

        public void OnDataReceived(Object oj)
        {
            hideProgress();
            try
            {
                // oj is turned to text and parsed again, so a parse failure ends in the catch
                // below.
                JObject reply = JObject.Parse(oj.ToString());
                List<PostingProfile> postingProfilesD = new List<PostingProfile>();
                // An r_code of "0" means success, and any other code shows an error and pops the
                // page. A missing r_code throws and is reported by the catch without popping.
                if (reply["r_code"].ToString() == "0")
                {
                    if (reply["r_data"]["data_0"].Count() == 0)
                    {
                        DisplayAlert("No Data", "No record found", "Ok");
                        Navigation.PopAsync();
                    }
                    else
                    {
                        // Each row is a positional array: index 0 is the unit, 1 the TOS date, 2
                        // the SOS date, 3 TOP and 4 the remarks. Empty strings at indexes 1, 2 and
                        // 4 become "NA", while unit and TOP are copied unchanged.
                        for (int i = 0; i < reply["r_data"]["data_0"].Count(); i++)
                        {
                            string remark = "NA";
                            string tosDate = "NA";
                            string sosDate = "NA";

                            if (reply["r_data"]["data_0"][i][4].ToString() != "")
                            {
                                remark = (reply["r_data"]["data_0"][i][4]).ToString();
                            }

                            if (reply["r_data"]["data_0"][i][1].ToString() != "")
                            {
                                // Dates arrive as text; DateTime.Parse uses the device culture and
                                // throws on unparsable input, which the catch below reports,
                                // leaving the list unset. Example: "2015-03-01" becomes
                                // "01-03-2015".
                                tosDate = (DateTime.Parse((reply["r_data"]["data_0"][i][1]).ToString()).ToString("dd-MM-yyyy"));
                            }

                            // Same rule as the TOS date: an empty value stays "NA", otherwise it
                            // is reformatted to dd-MM-yyyy.
                            if (reply["r_data"]["data_0"][i][2].ToString() != "")
                            {
                                sosDate = (DateTime.Parse((reply["r_data"]["data_0"][i][2]).ToString()).ToString("dd-MM-yyyy"));
                            }


                            postingProfilesD.Add(new PostingProfile()
                            {
                                Unit = (reply["r_data"]["data_0"][i][0]).ToString(),
                                TOS = tosDate,
                                SOS = sosDate,
                                TOP = (reply["r_data"]["data_0"][i][3]).ToString(),
                                Remarks = remark
                            });
                        }
                        // The list is bound only after every row converts, so one bad row leaves
                        // the previous ItemsSource in place.
                        infoDList.ItemsSource = postingProfilesD;
                    }

                }
                else
                {
                    DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
                    Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                // Unlike the r_code failure branch, this path keeps the page open.
                DisplayAlert("Error", "Could not retrieve data. Pleasr try again", "Ok");
            }
        }

        public void hideProgress()
        {
            // Undoes showProgress; lblLoad keeps its "Loading..." text but is hidden with the
            // overlay.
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

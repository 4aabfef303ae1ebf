/*
 * Loads one grievance attachment and shows it as an image on this page. The constructor stores the
 * page in a static App property, sends a request carrying the grievance id through RestService and
 * shows the loading overlay. OnDataReceived takes a JSON reply, hides the overlay and either
 * displays the image or shows an alert and pops the page.
 */
#pragma warning disable 1591

namespace LormeLin.Pages {
    using System;
    using System.IO;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GrievanceAttachment : global::Xamarin.Forms.ContentPage {
        
        public GrievanceAttachment(string gid)
        {
            InitializeComponent();
            App.ActiveMainLayoutGA = this;
            dynamic request = new Newtonsoft.Json.Linq.JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "GET_NG_ATTACHMENT";
            request["gid"] = gid;

            LormeLin.Data.RestService restService = new LormeLin.Data.RestService();
            restService.CallService("NormalGrievanceAttachment", request);
            showProgress();
        }

        public async void OnDataReceived(object oj)
        {
            hideProgress();
            try
            {
                Newtonsoft.Json.Linq.JObject resp = Newtonsoft.Json.Linq.JObject.Parse(oj.ToString());
                // Any r_code other than "0" is treated as having no attachments.
                if (resp["r_code"].ToString() == "0")
                {

                    // The file type is read from the third column of the first row of data_0, so
                    // "jpg" becomes "JPG" and passes the image check.
                    string fileType = resp["r_data"]["data_0"][0][2].ToString().ToUpper();
                    int total = resp["r_data"]["data_0"].Count();

                    // A successful reply with a different eventTyp leaves the page open with no
                    // image.
                    if (resp["eventTyp"].ToString() == "GET_NG_ATTACHMENT")
                    {
                        if (fileType == "PNG" || fileType == "JPEG" || fileType == "JPG" || fileType == "GIF")
                        {


                            // Only the first row is shown, however many rows data_0 holds.
                            byte[] imgByte = Convert.FromBase64String(resp["r_data"]["data_0"][0][0].ToString());

                            // Each call of the factory wraps the same bytes in a new MemoryStream,
                            // so a stream that has already been read is not reused.
                            xfImage.Source = ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(imgByte);
                            });


                        }
                        else
                        {
                            // The alert is answered before the page is popped, so it is raised by
                            // the page still on the stack.
                            await DisplayAlert("Unsupported File Format", "File cannot be displayed !!", "OK");
                            await Navigation.PopAsync();

                        }


                    }
                }

                else
                {
                    await DisplayAlert("Attachment", "No attachments", "Ok");
                    await Navigation.PopAsync();
                }




            }
            catch (Exception ex)
            {
                // A parse failure, a missing key or bad base64 all land here and close the page.
                await DisplayAlert("Attachment", "Some error occured", "Try agian");
                await Navigation.PopAsync();
            }


        }

        public void showProgress()
        {
            ForProgress.IsVisible = true;
            ToProgressBar.IsRunning = true;
            // Only showProgress sets this label, and hideProgress leaves its text in place.
            lblLoad.Text = "Loading...";
        }

        public void hideProgress()
        {
            ForProgress.IsVisible = false;
            ToProgressBar.IsRunning = false;
        }
    }
}
#pragma warning restore 1591

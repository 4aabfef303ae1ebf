/*
 * Lets a signed-in user send a confidential vigilance grievance with optional photos. The
 * constructor raises a consent notice that locks stackMain until btnYes hides it; btnNo returns to
 * Dashboard. OnAddVDocument checks storage permission through CheckPermissionsAsync, then
 * addDocument base64-encodes a picked photo into three JObjects that share one running index key.
 * OnAddNewGrievance packs the text and those objects into a request for RestService, and
 * OnDataReceived parses a reply whose r_code of "0" counts as success. showProgress and
 * hideProgress drive the busy overlay and also toggle stackMain, so they interact with the consent
 * lock.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using LormeLin.Data;
using LormeLin.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrievanceVigilance : ContentPage
    {

        public GrievanceVigilance()
        {
            InitializeComponent();
            // Keeps a reference to this instance on App; nothing in this page reads it back.
            App.ActiveMainLayoutVigilance = this;
            showAlert();
        }

        protected override void OnAppearing()
        {
            showProgress();
            base.OnAppearing();
            // hideProgress always re-enables stackMain, so the next line must run after it to
            // relock the form while the notice is showing.
            hideProgress();
            // The form stays locked while the notice waits for an answer.
            stackMain.IsEnabled = !ForAlert.IsVisible;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Showing then hiding at once leaves the overlay hidden and the form enabled.
            showProgress();
            hideProgress();
        }

        /// <summary>
        /// index is the key shared by the three JObjects: the first photo is stored under "0" in
        /// each, the next under "1", and so on, so one key describes one file across all three.
        /// </summary>
        int index = 0;
        JObject attachments = new JObject();
        JObject fileNames = new JObject();
        JObject fileExtensions = new JObject();

        //ON ADD GRIEVANCE 
        public void OnAddNewGrievance(object sender, EventArgs e)
        {


            // Only null or empty text is rejected; whitespace-only text passes through.
            if ((txtdetails.Text == null) || (txtdetails.Text == ""))
            {
                hideProgress();
                DisplayAlert("CONTENT MISSING", "Please Enter Grievance", "OK");
                return;
            }
            showProgress();

            dynamic data = new JObject();
            data["srvcID"] = "F100";
            data["eventTyp"] = "NEW_GRIEVANCES_VIGILANCE";
            data["details"] = txtdetails.Text;
            data["complaintId"] = 1;
            data["tid"] = App.tid;
            data["uid"] = App.uid;
            data["usertype"] = App.usertype;
            data["regtlno"] = App.regtno;
            // With no photos picked, these three are empty objects.
            data["attach"] = attachments;

            data["filename"] = fileNames;
            data["extension"] = fileExtensions;
            data["type"] = "3";

            // The busy overlay stays up after this call; OnDataReceived hides it when the reply is
            // handled.
            new RestService().CallService("GrievanceVigilance", data);

        }

        public void OnBackToList(object sender, EventArgs e)
        {
        }

        public void OnListRefresh(object sender, EventArgs e)
        {
        }

        public void OnLogout(object sender, EventArgs e)
        {
            showProgress();
            App.Current.MainPage = new NavigationPage(new Login());
            hideProgress();
        }


        public void OnDataReceived(Object reply)
        {
            try
            {
                hideProgress();
                JObject response = JObject.Parse(reply.ToString());
                // Any other r_code leaves the form as it was with no message; a reply without
                // r_code throws, and the catch swallows it.
                if (response["r_code"].ToString() == "0")
                {
                    // The alert is not awaited, so the Dashboard replaces this page straight away.
                    DisplayAlert("Success", "Successfully submitted", "Ok");
                    App.Current.MainPage = new NavigationPage(new Dashboard());
                }

            }
            catch (Exception)
            {
                hideProgress();
            }

        }

        public async void OnAddVDocument(object sender, EventArgs e)
        {

            try
            {
                     // When permission isn't granted nothing more happens; any exception ends in
                     // the storage message below.
                     if (await CheckPermissionsAsync())
                    {
                        Device.BeginInvokeOnMainThread(addDocument);
                    }
                      }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "Please allow storage Permission", "OK");
            }
      }
    private async void addDocument()
    {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Alert", "picking a photo is not supported", "ok");
                    return;
                }
                // PhotoSize.Small makes the plugin shrink the image before it is read, which keeps
                // the base64 payload smaller.
                var mediaOptions = new PickMediaOptions()
                {
                    CompressionQuality = 100,
                    PhotoSize = PhotoSize.Small,
                };
                var selectedImageFile = await CrossMedia.Current.PickPhotoAsync(mediaOptions);
                if (selectedImageFile == null)
                {
                    return;
                }

                Stream stream = selectedImageFile.GetStream();
                string name = Path.GetFileNameWithoutExtension(selectedImageFile.Path);
                // For "photo.jpg" this gives name "photo" and extension "jpg"; a path with no
                // extension gives "".
                string extension = Path.GetExtension(selectedImageFile.Path).Replace(".", "");

                string base64 = StreamToBase64String(stream);
                stream.Dispose();
                selectedImageFile.Dispose();
                // The three entries are written only after encoding succeeds, and index moves on
                // afterwards, so a failed pick leaves no gap in the keys.
                attachments[index.ToString()] = base64;
                fileNames[index.ToString()] = name;
                fileExtensions[index.ToString()] = extension;
                index++;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Copies the stream from its current position into memory, then encodes it; base64 grows
        /// the size by four thirds, so 300 bytes become 400 characters.
        /// </summary>
        public static string StreamToBase64String(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Returns true only when Storage ends up Granted. The rationale prompt may open the
        /// settings screen, but the request still follows it. Unknown prompts once more, any other
        /// status returns false, and any exception also returns false.
        /// </summary>
        async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        if (await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No"))
                        {
                            DependencyService.Get<ISettingsService>().openApplicatiopManager();
                        }
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                    // When the result lacks Storage, status keeps its earlier non-granted value.
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status == PermissionStatus.Unknown)
                {
                    if (await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No"))
                    {
                        DependencyService.Get<ISettingsService>().openApplicatiopManager();
                    }
                }
                return false;


            }
            catch (Exception )
            {
                return false;

            }
        }


        /// <summary>
        /// Resolved through DependencyService; if no implementation is registered, Get returns null
        /// and the call throws, which CheckPermissionsAsync turns into false.
        /// </summary>
        public interface ISettingsService
        {
            void openApplicatiopManager();
        }

        /// <summary>
        /// Re-enables stackMain whatever the consent notice's state.
        /// </summary>
        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        /// <summary>
        /// Disables stackMain and starts the spinner until hideProgress undoes both.
        /// </summary>
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
        }
        public void showAlert()
        {
        alertLblH.Text = "!! ATTENTION !!";
        alertLblB.Text = "This is a confidential complaint and is directly forwarded to VIGILANCE BRANCH and sender's credential will also be kept confidential.";
        alertLblQ.Text = "Do you agree to continue with VIGILANCE GRIEVANCE?";

             // stackMain stays disabled until btnYes hides the notice.
             ForAlert.IsVisible = ForAlertBackground.IsVisible = true;
             stackMain.IsEnabled = false;
             }

            public void btnYes(object sender, EventArgs e)
            {
            ForAlert.IsVisible = ForAlertBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            // Also clears any busy overlay left showing.
            hideProgress();

            }

            public void btnNo(object sender, EventArgs e)
            {
            // Leaves without submitting anything, replacing the root page.
            App.Current.MainPage = new NavigationPage(new Dashboard());
            }
        }
    }

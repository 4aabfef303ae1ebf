/*
 * Collects a new grievance (a complaint type, a details text, an optional company, any number of
 * picked images and one picked video) and posts it as a single JObject request through
 * RestService. Picking handlers fill shared fields: the image handlers add to three JObjects under
 * a shared key, the video handler overwrites the video fields, and the picker handler sets coy.
 * OnAddNewGrievance reads all of these at submit time, so they must be filled before the submit
 * button is pressed. In the shown code the progress overlay shown on submit is only cleared in
 * OnDataReceivedG, which then navigates back and opens a refreshed grievance list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Net.Mail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using LormeLin.Data;
using LormeLin.Models;
namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewGrievance : ContentPage
    {
        /// <summary>
        /// Text for the alert that confirms an image pick, rebuilt on each pick.
        /// </summary>
        string alertMsg = "";
        /// <summary>
        /// Video fields, overwritten on each video pick. If no video is picked they stay empty and
        /// are sent as empty strings.
        /// </summary>
        string path = "";
        string filename = "";
        string extension = "";
        string base64 = "";

        /// <summary>
        /// The image data, names and extensions of picked images, each keyed by the pick number as
        /// a string. All three are sent whole in the submit request.
        /// </summary>
        JObject attachments = new JObject();
        JObject fileNames = new JObject();
        JObject fileExtensions = new JObject();
        /// <summary>
        /// Number of images picked so far and the key for the next one.
        /// </summary>
        int index;
        /// <summary>
        /// Company number set by OnPickerSelectedIndexChanged. 0 means no company has been picked,
        /// and submit refuses it when App.unit is 1.
        /// </summary>
        int coy;
        /// <summary>
        /// Raw bytes of the last picked video; only its base64 form is sent.
        /// </summary>
        byte[] bytes;

        protected override void OnAppearing()
        {
            showProgress();
            base.OnAppearing();
            hideProgress();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            showProgress();
            hideProgress();
        }

        /// <summary>
        /// Registers the page as App.ActiveMainLayoutG and fills the complaint picker according to
        /// App.usertype. Types 1 and 3 get ids 1 to 4, type 2 gets ids 5 to 7, and every user gets
        /// 8 and 9, so any other usertype sees only those two.
        /// </summary>
        public NewGrievance()
        {
            InitializeComponent();
            App.ActiveMainLayoutG = this;
            List<Complaint> allComplaint = new List<Complaint>();
            if (App.usertype == 1 || App.usertype == 3)
            {
                allComplaint.Add(new Complaint { cId = 1, cName = "Welfare" });
                allComplaint.Add(new Complaint { cId = 2, cName = "Posting" });
                allComplaint.Add(new Complaint { cId = 3, cName = "Promotion/MACP" });
                allComplaint.Add(new Complaint { cId = 4, cName = "Pay and Allce" });
            }
            else if (App.usertype == 2)
            {
                allComplaint.Add(new Complaint { cId = 5, cName = "SYVOLIN Related Welfare Issues" });
                allComplaint.Add(new Complaint { cId = 6, cName = "Pension" });
                allComplaint.Add(new Complaint { cId = 7, cName = "ECHS" });
            }
            allComplaint.Add(new Complaint { cId = 8, cName = "Misc." });
            allComplaint.Add(new Complaint { cId = 9, cName = "Mobile App Issue" });
            pickerTypeOfComplaint.ItemsSource = allComplaint;
            // The company picker is shown only for App.unit 1, the same case in which submit
            // requires coy to be non-zero.
            if (App.unit == 1)
            {
                pickerCoy.IsVisible = true;
            }
        }
        /// <summary>
        /// Checks run in order: complaint type, then a non-empty details text, then the company.
        /// The first that fails shows an alert and sends nothing.
        /// </summary>
        public void OnAddNewGrievance(object sender, EventArgs e)
        {
            if (pickerTypeOfComplaint.SelectedIndex == -1)
            {
                DisplayAlert("Invalid Operation", "Please select a complaint type", "OK");
                return;
            }
            if (txtdetails.Text != null && txtdetails.Text != "")
            {
                if (App.unit == 1 && coy == 0)
                {
                    DisplayAlert("Invalid Operation", "Please select your Company (COY).", "OK");
                    return;
                }
                // The overlay is shown before sending and is not hidden here; stackMain stays
                // disabled until hideProgress runs.
                showProgress();
                var piComplaint = (Complaint)pickerTypeOfComplaint.SelectedItem;

                dynamic request = new JObject();
                request["srvcID"] = "F100";
                request["eventTyp"] = "NEW_GRIEVANCES";
                request["details"] = txtdetails.Text;
                request["complaintId"] = piComplaint.cId;
                request["tid"] = App.tid;
                request["uid"] = App.uid;
                request["utyp"] = App.utyp;
                request["usertype"] = App.usertype;
                // All images go in one request as the three keyed objects, so the receiver can
                // match data, name and extension by the same key, for example "0".
                request["attach"] = attachments;
                request["filename"] = fileNames;
                request["extension"] = fileExtensions;
                request["vidStream"] = base64;
                request["vidFilename"] = filename;
                request["vidExtension"] = extension;
                request["type"] = "1";
                request["regtlno"] = App.regtno;
                request["coy"] = coy;
                RestService restService = new RestService();
                restService.CallService("NewGrievance", request);
            }
            else
            {
                hideProgress();
                DisplayAlert("Invalid Operation", "Please Enter Grievance", "Ok");
            }
        }

        /// <summary>
        /// PopAsync is not awaited, so only exceptions thrown before it returns reach the empty
        /// catch.
        /// </summary>
        public void OnBackToList(object sender, EventArgs e)
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends the list request and pushes the list page at once, without waiting for the reply.
        /// </summary>
        public void OnListRefresh(object sender, EventArgs e)
        {
            dynamic request = new JObject();
            request["srvcID"] = "F200";
            request["eventTyp"] = "LIST_GRIEVANCE";
            request["tid"] = App.tid;
            request["uid"] = App.uid;
            request["utyp"] = App.utyp;
            RestService restService = new RestService();
            restService.CallService("ListOfGrievance", request);
            Navigation.PushAsync(new ListOfGrievance());

        }
        /// <summary>
        /// Replacing MainPage with a new NavigationPage around Login drops the whole current
        /// navigation stack.
        /// </summary>
        public void OnLogout(object sender, EventArgs e)
        {
            showProgress();
            Application.Current.MainPage = new NavigationPage(new Login());

            hideProgress();
        }


        /// <summary>
        /// Runs after a grievance is submitted. A reply whose r_code is not "0" keeps the form for
        /// another try. Else it pops two pages, asks the service to refresh the
        /// list, and pushes a new list page. Any exception is swallowed, so a failed step skips the
        /// ones after it.
        /// </summary>
        public void OnDataReceivedG(object reply)
        {
            try
            {
                hideProgress();
                if (JObject.Parse(reply.ToString())["r_code"].ToString() != "0")
                {
                    DisplayAlert("ERROR", "Some error occured, please try again.", "OK");
                    return;
                }
                // DisplayAlert is not awaited here, so the pops and the list request go ahead
                // while the alert is still showing.
                DisplayAlert("SUCCESS", "Grievance submitted successfully.", "OK");
                Navigation.PopAsync();
                Navigation.PopAsync();

                dynamic request = new JObject();
                request["srvcID"] = "F200";
                request["eventTyp"] = "LIST_GRIEVANCE";
                request["tid"] = App.tid;
                request["uid"] = App.uid;
                request["utyp"] = App.utyp;
                RestService restService = new RestService();
                restService.CallService("ListOfGrievance", request);
                Navigation.PushAsync(new ListOfGrievance());
            }

            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Images are picked only after storage permission is granted, and the pick is started on
        /// the main thread.
        /// </summary>
        public async void OnAddDocument(object sender, EventArgs e)
        {
            try
            {

                if (await CheckPermissionsAsync())
                {
                    Device.BeginInvokeOnMainThread(addDocument);
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", "Please allow storage Permission", "OK");
                ex.ToString();
            }
        }

        async void addDocument()
        {
            try
            {
                // Only images are picked here, as small photos at full compression quality.
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Alert", "picking a photo is not supported", "ok");
                    return;
                }

                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { CompressionQuality = 100, PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small });
                if (file == null)
                    return;

                var stream = file.GetStream();

                // For a path ending in "photo.jpg" this gives the name "photo" and the extension
                // "jpg". Replace removes every dot, not only the leading one.
                var fName = System.IO.Path.GetFileNameWithoutExtension(file.Path);
                var fExt = System.IO.Path.GetExtension(file.Path).Replace(".", "");
                // The stream is read to its end before it and the media file are disposed on the
                // next lines.
                var imageBase64 = StreamToBase64String(stream);
                stream.Dispose();
                file.Dispose();
                // The same key ("0", "1", ...) is used in attachments, fileNames and fileExtensions, so the
                // image data, name and extension of one pick can be matched up by key. index only
                // grows, so a new pick never overwrites an earlier one.
                attachments[index.ToString()] = imageBase64;
                fileNames[index.ToString()] = fName;
                fileExtensions[index.ToString()] = fExt;
                index++;
                // After the first pick index is 1, which gives "1 image."; after the second it is
                // 2, which gives "2 images."
                if (index <= 1)
                {
                    alertMsg = "You have successfully attached " + index + " image.";
                }
                else
                {

                    alertMsg = "You have successfully attached " + index + " images.";
                }

                await DisplayAlert("ATTACHED SUCCESSFULLY", alertMsg, "OK");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies the stream from its current position into memory and encodes all of it, so every
        /// 3 bytes become 4 characters. The input stream is not disposed here.
        /// </summary>
        public static string StreamToBase64String(System.IO.Stream input)
        {
            using (var memoryStream = new System.IO.MemoryStream())
            {
                input.CopyTo(memoryStream);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Returns true only when storage permission is Granted, either at the first check or after
        /// a request. Any other outcome, or any exception, returns false.
        /// </summary>
        async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // If the platform suggests showing a rationale, the user may first open the
                    // app settings through ISettingsService; the permission request is made either
                    // way.
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                    {
                        if (await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No"))
                        {
                            DependencyService.Get<ISettingsService>().openApplicatiopManager();

                        }
                    }
                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Storage))
                        status = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status == Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    if (await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No"))
                    {
                        DependencyService.Get<ISettingsService>().openApplicatiopManager();

                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Hides the overlay and its background, re-enables stackMain and stops the spinner.
        /// showProgress does the reverse, so taps on the form are blocked while the overlay is up.
        /// </summary>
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
        }
        /// <summary>
        /// Resolved at runtime through DependencyService.Get, which returns the implementation
        /// registered for the running platform.
        /// </summary>
        public interface ISettingsService
        {
            void openApplicatiopManager();
        }
        /// <summary>
        /// Maps the selected item's text to a company number: "A COY" to 1 through "F COY" to 6,
        /// and "HQ COY" to 7. Any other text leaves coy unchanged.
        /// </summary>
        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var data = (sender as Picker).SelectedItem;
            if (data.ToString() == "A COY")
            {
                coy = 1;
            }
            else if (data.ToString() == "B COY")
            {
                coy = 2;
            }
            else if (data.ToString() == "C COY")
            {
                coy = 3;
            }
            else if (data.ToString() == "D COY")
            {
                coy = 4;
            }
            else if (data.ToString() == "E COY")
            {
                coy = 5;
            }
            else if (data.ToString() == "F COY")
            {
                coy = 6;
            }
            else if (data.ToString() == "HQ COY")
            {
                coy = 7;
            }
        }

        /// <summary>
        /// Picking a video replaces any earlier one. Unlike images, the extension keeps its dot, so
        /// "clip.mp4" gives filename "clip" and extension ".mp4".
        /// </summary>
        async void OnSelectVideo(object sender, EventArgs e)
        {

            if (Plugin.Media.CrossMedia.Current.IsPickVideoSupported)
            {
                var file = await Plugin.Media.CrossMedia.Current.PickVideoAsync();
                if (file == null)
                    return;

                path = file.Path;
                filename = System.IO.Path.GetFileNameWithoutExtension(path);
                extension = System.IO.Path.GetExtension(path);
                var rawVid = file.GetStream();
                using (var streamReader = new System.IO.StreamReader(rawVid))
                {
                    using (var memstream = new System.IO.MemoryStream())
                    {
                        // The whole video is read into memory and encoded to base64, which is
                        // about 4/3 of its size, and sent as the vidStream field.
                        streamReader.BaseStream.CopyTo(memstream);
                        bytes = memstream.ToArray();
                        base64 = Convert.ToBase64String(bytes);

                    }
                }
            }
        }
        /// <summary>
        /// Records a video named from the current time in the invariant format yyyyMMdd_HHmmss
        /// under a "Videos" directory, after checking that a camera and video capture are both
        /// available.
        /// </summary>
        async void OnRecordVideo(object sender, EventArgs e)
        {
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera avaialble.", "OK");
                return;
            }
            var file = await Plugin.Media.CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions
            {
                Name = "video" + DateTime.Now.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".mp4",
                Directory = "Videos",
            });
        }

    }
}

/*
 * Runs a page for sending a grievance to DG. The constructor shows a notice that keeps the form
 * disabled until btnYes is tapped, and fills the type picker. Photos picked in addDocument are
 * stored as Base64 in three parallel JObjects, which OnAddNewGrievance sends along with the
 * details and the App identity fields through RestService. OnDataReceived handles a reply: on
 * success it leaves this page, requests the grievance list and opens ListGrievanceDG. showProgress
 * and hideProgress toggle an overlay and the enabled state of stackMain, which every other step
 * relies on.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Media;
using Xamarin.Forms.PlatformConfiguration;
using LormeLin.Models;
using LormeLin.Data;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using System.IO;

namespace LormeLin.Modules.GRIEVANCEDG
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrievanceDG : ContentPage
    {
        /// <summary>
        /// An implementation must be registered with DependencyService. If none is found, Get
        /// returns null, the call throws, and the catch in CheckPermissionsAsync turns that into
        /// false.
        /// </summary>
        public interface ISettingsService
        {
            void openApplicatiopManager();
        }
        /// <summary>
        /// Next slot key for an attachment. The same key is written to attachments, fileNames and
        /// fileExtensions, so the three objects always stay aligned: photo 0 is "0" in each, photo 1
        /// is "1", and so on.
        /// </summary>
        int index = 0;
        JObject attachments = new JObject();
        JObject fileNames = new JObject();
        JObject fileExtensions = new JObject();
        public GrievanceDG()
        {
            InitializeComponent();
            // Stores this page in a static App field, so it is reachable outside the page.
            App.ActiveMainLayoutDG = this;
            // Shown before anything else, so the form starts disabled until the user agrees.
            showAlert();
            // The cId values 10, 11 and 12 are sent to the service as complaintId. The names are
            // only for display.
            var complaintTypes = new List<Complaint>();
            complaintTypes.Add(new Complaint
            {
                cId = 10,
                cName = "Complaints"
            });
            complaintTypes.Add(new Complaint
            {
                cId = 11,
                cName = "Suggestion"
            });
            complaintTypes.Add(new Complaint
            {
                cId = 12,
                cName = "Ideas"
            });
            pickerTypeOfComplaint.ItemsSource = complaintTypes;
            // Index 0 is selected before the handler is attached, so the initial selection does
            // not raise SelectedIndexChanged.
            pickerTypeOfComplaint.SelectedIndex = 0;
            pickerTypeOfComplaint.SelectedIndexChanged += myPickerSelectedIndexChanged;
        }
        protected override void OnAppearing()
        {
            // hideProgress sets stackMain.IsEnabled to true, so the line after base.OnAppearing
            // must disable the form again while the notice is up.
            showProgress();
            base.OnAppearing();
            hideProgress();
            // The form stays locked while the notice waits for an answer.
            stackMain.IsEnabled = !ForAlert.IsVisible;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The net effect is that the overlay is hidden and stackMain is enabled.
            showProgress();
            hideProgress();
        }
        public void myPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            string item = pickerTypeOfComplaint.Items[pickerTypeOfComplaint.SelectedIndex];
            // methodToCheckChange has an empty body, so changing the type only affects
            // SelectedItem, which is read at submit time.
            methodToCheckChange(item.ToString());
        }
        void methodToCheckChange(String item)
        {

        }
        public void OnAddNewGrievance(object sender, EventArgs e)
        {
            // The constructor selects index 0, so -1 is reached only if the selection has been
            // cleared.
            if (pickerTypeOfComplaint.SelectedIndex == -1)
            {
                DisplayAlert("Invalid Operation", "Please select a complaint type", "Ok");
                return;
            }
            // Only null and "" are rejected. Text made of whitespace alone is submitted.
            if ((txtdetails.Text != null) && (txtdetails.Text != ""))
            {
                Complaint item = (Complaint)pickerTypeOfComplaint.SelectedItem;
                // The overlay stays up until OnDataReceived or its catch calls hideProgress.
                showProgress();
                dynamic request = new JObject();
                request["srvcID"] = "F100";
                request["eventTyp"] = "NEW_GRIEVANCES_DG";
                request["details"] = txtdetails.Text;
                request["complaintId"] = item.cId;
                request["tid"] = App.tid;
                request["uid"] = App.uid;
                request["utyp"] = App.utyp;
                request["usertype"] = App.usertype;
                request["regtlno"] = App.regtno;
                // The three attachment objects are sent as they are, so with no photos picked each
                // is an empty object. They share keys "0", "1" and so on.
                request["attach"] = attachments;
                request["filename"] = fileNames;
                request["extension"] = fileExtensions;
                request["type"] = "3";
                new RestService().CallService("GrievanceDG", request);

            }
            else
            {
                // Progress was never shown on this path. The call only makes sure the form is
                // enabled.
                hideProgress();
                DisplayAlert("Invalid Operation", "Please Enter Grievance", "Ok");
            }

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
            // Replaces the whole navigation stack with a new one rooted at Login.
            Application.Current.MainPage = new NavigationPage(new Login());
            hideProgress();
        }
        public void OnDataReceived(object reply)
        {
            try
            {
                hideProgress();
                // If the reply is not JSON or lacks r_code, an exception reaches the catch, which
                // only hides the overlay.
                JObject resultResp = JObject.Parse(reply.ToString());
                string status = resultResp["r_code"].ToString();
                // Only "0" counts as success. Any other code ends with the overlay hidden and no
                // message.
                if (status == "0")
                {
                    // DisplayAlert is not awaited, so the navigation below runs while the message
                    // is still open.
                    DisplayAlert("Success", "Successfully submitted", "Ok");
                    // Pops twice, asks the service for the list under the key "ListOfGrievanceDG",
                    // then pushes a new ListGrievanceDG page.
                    Navigation.PopAsync();
                    Navigation.PopAsync();
                    dynamic request = new JObject();
                    request["srvcID"] = "F200";
                    request["eventTyp"] = "LIST_GRIEVANCE_DG";                    
                    request["tid"] = App.tid;
                    request["uid"] = App.uid;
                    request["utyp"] = App.utyp;
                    new RestService().CallService("ListOfGrievanceDG", request);
                    Navigation.PushAsync(new ListGrievanceDG());
                }
            }
            catch (Exception e)
            {
                hideProgress();
            }
        }

        public async void OnAddDocument(object sender, EventArgs e)
        {

            try
            {
                if (await CheckPermissionsAsync())
                {
                    // The picker is started on the main thread once storage permission is granted.
                    Device.BeginInvokeOnMainThread(addDocument);
                }
            }
            catch (Exception ex)
            {
                // The same storage message is shown whatever exception was caught.
                await DisplayAlert("Alert", "Please allow storage Permission", "OK");
            }
        }
        async void addDocument()
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Alert", "picking a photo is not supported", "ok");
                    return;
                }
                var mediaOptions = new Plugin.Media.Abstractions.PickMediaOptions()
                {
                    CompressionQuality = 100,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                };
                // Returns null when the user cancels, which ends the method with nothing stored.
                var selectedImageFile = await CrossMedia.Current.PickPhotoAsync(mediaOptions);
                if (selectedImageFile == null)
                {
                    return;
                }
                var stream = selectedImageFile.GetStream();
                var name = Path.GetFileNameWithoutExtension(selectedImageFile.Path);
                // For example, "a.jpg" gives "jpg". A path with no extension gives "".
                string extension = Path.GetExtension(selectedImageFile.Path).Replace(".", "");
                var base64 = StreamToBase64String(stream);
                stream.Dispose();
                selectedImageFile.Dispose();

                // The three slots are written before index is raised. For example, after two
                // photos the keys are "0" and "1", and the next photo goes to "2". An exception
                // before this point writes nothing and is swallowed silently.
                attachments[index.ToString()] = base64;
                fileNames[index.ToString()] = name;
                fileExtensions[index.ToString()] = extension;
                index++;
            }
            catch( Exception er)
            {
            }

        }
        /// <summary>
        /// Copies the rest of the stream into memory, then encodes it. Every 3 bytes become 4
        /// characters, so a 300-byte image gives 400 characters.
        /// </summary>
        public static string StreamToBase64String(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        private async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                // Only asks for permission when the current status is not Granted.
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    // When a rationale should be shown, the user is offered the application
                    // manager, but the request below still runs whether or not they accept.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        bool confirm = await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No");
                        if (confirm)
                        {
                            DependencyService.Get<ISettingsService>().openApplicatiopManager();
                        }
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    // If the result has no Storage entry, status keeps the value from the check.
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status == PermissionStatus.Unknown)
                {
                    bool confirm = await DisplayAlert("Xamarin.Forms Sample", "Storage permission is needed for file picking Do you want to Open Application Manager", "Yes", "No");

                    if (confirm)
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
        public void showAlert()
        {
            alertLblH.Text = "IMPORTANT!";
            alertLblB.Text = "Please make sure you have used the Normal Grievence before using the Grievance to DG.";
            alertLblQ.Text = "Do you agree that you have used the Normal Grievance?";
            // stackMain stays disabled until btnYes. OnAppearing also reads ForAlert.IsVisible to
            // keep it disabled.
            ForAlert.IsVisible = ForAlertBackground.IsVisible = true;
            stackMain.IsEnabled = false;
        }
        public void btnYes(object sender, EventArgs e)
        {
            ForAlert.IsVisible = ForAlertBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            // Sets stackMain.IsEnabled to true and makes sure no progress overlay is left showing.
            hideProgress();
        }
        public void btnNo(object sender, EventArgs e)
        {
            // Pushes the Dashboard on top, so this page remains in the stack beneath it with the
            // notice still open.
            Navigation.PushAsync(new LormeLin.Pages.Dashboard());
        }
    }
}

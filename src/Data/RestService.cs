/*
 * Sends every backend request through one shared HttpClient and turns any failed call into a fixed
 * "104" reply. It then routes the reply text by key to a page held in one of App's static fields.
 * The field is read only when the reply arrives on the main thread, so a page must have set its
 * App field before calling to get the answer. A key with no case in the switch, or a field that is
 * null, drops the reply without notice.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LormeLin.Data
{
    /// <summary>
    /// The app's one way to its backend. CallService posts the request as JSON to App.RestUrl and returns
    /// without waiting for the page: the reply text is handed later, on the main thread, to the page that is
    /// registered in App for the key. A page that is not registered (null) gets nothing. When the server
    /// can't be reached the page gets r_code "104".
    /// </summary>
    public class RestService
    {
        /// <summary>
        /// Static, so it is shared by every RestService instance and every call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The returned task ends once delivery is queued, not once the page has handled the reply.
        /// </summary>
        public async Task CallService(string key, JObject request)
        {
            string reply;
            try
            {
                // ConfigureAwait(false) lets the rest run off the main thread, which is why the
                // delivery is posted back with BeginInvokeOnMainThread.
                HttpResponseMessage response = await client.PostAsync(App.RestUrl, strGetContent(request)).ConfigureAwait(false);
                // A non-success status throws here, so it gets the same "104" reply as a network
                // failure.
                response.EnsureSuccessStatusCode();
                reply = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The same text is put under r_message, r_response and r_msg, so whichever of
                // these fields a page reads, it finds the message.
                reply = new JObject { ["r_code"] = "104", ["eventTyp"] = "", ["r_message"] = "Cannot reach servers", ["r_response"] = "Cannot reach servers", ["r_msg"] = "Cannot reach servers" }.ToString();
            }
            // Xamarin.Forms views must be updated on the main thread, so the page handlers are
            // called there.
            Device.BeginInvokeOnMainThread(() => Deliver(key, reply));
        }

        /// <summary>
        /// Serializes any object with Json.NET; a JObject comes out as the JSON it holds.
        /// </summary>
        public HttpContent strGetContent(object param)
        {
            return new StringContent(JsonConvert.SerializeObject(param), Encoding.UTF8, "application/json");
        }

        static void Deliver(string key, string reply)
        {
            // Some keys share a handler: VERSION_TEMP goes to the main page, and VERSION, MAINDASH
            // and FAQ go to the dashboard, which must tell them apart by the reply itself.
            switch (key)
            {
                case "VERSION_TEMP":
                case "MainPage": App.ActiveMainLayout?.OnDataReceivedAsync(reply); break;
                case "ChangePassword": App.ActiveMainLayoutCP?.OnDataReceived(reply); break;
                case "FORGOTPASSWORD": App.ActiveMainLayoutForgotPassword?.OnDataReceived(reply); break;
                case "RESETPASSWORD": App.ActiveMainLayoutResetPassword?.OnDataReceived(reply); break;
                case "REPORT_PROBLEM": App.ActiveMainLayoutReportProblem?.OnDataReceived(reply); break;
                case "Register": App.ActiveMainLayoutR?.OnDataReceivedR(reply); break;
                case "VERSION":
                case "MAINDASH":
                case "FAQ": App.ActiveMainLayoutDASH?.OnDataReceived(reply); break;
                case "ARGIS": App.ActiveMainLayoutARGIS?.OnDataReceived(reply); break;
                case "SYVOLIN": App.ActiveMainLayoutSYVOLIN?.OnDataReceived(reply); break;
                case "CPBOMain": App.ActiveMainLayoutCPB?.OnDataReceived(reply); break;
                case "BillStatus": App.ActiveMainLayoutBillStatus?.OnDataReceived(reply); break;
                case "UPAO": App.ActiveMainLayoutUPAO?.OnDataReceived(reply); break;
                case "ARCMAINS": App.ActiveMainLayoutARCMAIN?.OnDataReceived(reply); break;
                case "SERVICE_RECORD": App.ActiveMainLayoutServiceRecord?.OnDataReceived(reply); break;
                case "POSTING_PROFILE": App.ActiveMainLayoutPosting?.OnDataReceived(reply); break;
                case "PROMOTION_ARCAMS": App.ActiveMainLayoutPromotion?.OnDataReceived(reply); break;
                case "MACP": App.ActiveMainLayoutMACP?.OnDataReceived(reply); break;
                case "LEAVE": App.ActiveMainLayoutLeave?.OnDataReceived(reply); break;
                case "DEPUTATION": App.ActiveMainLayoutDeputation?.OnDataReceived(reply); break;
                case "CR": App.ActiveMainLayoutCRue?.OnDataReceived(reply); break;
                case "OBSCR": App.ActiveMainLayoutObsCr?.OnDataReceived(reply); break;
                case "GAPCR": App.ActiveMainLayoutGapCr?.OnDataReceived(reply); break;
                case "POSTING": App.ActiveMainLayoutPost?.OnDataReceived(reply); break;
                case "PROMOTION": App.ActiveMainLayoutProm?.OnDataReceived(reply); break;
                case "RECEIVED": App.ActiveMainLayoutRC?.OnDataReceived(reply); break;
                case "InfoD": App.ActiveMainLayoutI?.OnDataReceived(reply); break;
                case "InfoDOthers": App.ActiveMainLayoutInfoDOthers?.OnDataReceived(reply); break;
                case "InfoAttachment": App.ActiveMainLayoutAL?.OnDataReceived(reply); break;
                case "NewGrievance": App.ActiveMainLayoutG?.OnDataReceivedG(reply); break;
                case "ListOfGrievance": App.ActiveMainLayoutL?.OnDataReceivedL(reply); break;
                case "NormalGrievanceAttachment": App.ActiveMainLayoutGA?.OnDataReceived(reply); break;
                case "GrievanceDG": App.ActiveMainLayoutDG?.OnDataReceived(reply); break;
                case "ListOfGrievanceDG": App.ActiveMainLayoutLDG?.OnDataReceivedL(reply); break;
                case "GrievanceVigilance": App.ActiveMainLayoutVigilance?.OnDataReceived(reply); break;
                case "ListOfGrievanceVigilance": App.ActiveMainLayoutLDV?.OnDataReceivedL(reply); break;
            }
        }
    }
}

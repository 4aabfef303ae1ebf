/*
 * Sets up the application root and holds process-wide state. The constructor loads the XAML,
 * starts a storage-permission check without awaiting it, and shows a Login page inside a
 * NavigationPage. Session values and page references are public static fields that any page can
 * read or overwrite, and they last for the life of the process. Three static helpers write a
 * stream to disk through the platform ILocalFileProvider from DependencyService. They block on the
 * async work with Task.Run(...).Result and report a thrown exception as the string "error".
 */
using LormeLin.Modules.ARCADRE;
using LormeLin.Modules.ARCAMS;
using LormeLin.Modules.SYVOLIN;
using LormeLin.Modules.ARGIS;
using LormeLin.Modules.CPBO;
using LormeLin.Modules.GRIEVANCEDG;
using LormeLin.Modules.INFO_D;
using LormeLin.Modules.UPAO;
using LormeLin.Modules.VIGILANCE;
using LormeLin.Models;
using LormeLin.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using Plugin.LocalNotifications;
using LormeLin.Interfaces;
using Plugin.Permissions;

namespace LormeLin
{
    public partial class App : Application
    {
        /// <summary>
        /// Public static and not readonly, so any code can read or replace the service endpoint at
        /// run time.
        /// </summary>
        public static string RestUrl = "https://203.0.113.10/app_service/appindex.php";
        
        /// <summary>
        /// Stored as a decimal so comparisons are exact, for example 2.1m equals 2.10m.
        /// </summary>
        public static decimal app_version = 2.1m;

        /// <summary>
        /// Session values start empty, with type at -1 and unit at 0, and are written elsewhere;
        /// being static, they survive page navigation.
        /// </summary>
        public static string loginid = "";
        public static int type = -1;
        public static int unit = 0;

        public static string uid = "";
        public static string regtno = "";
        public static string tid = "";
        public static string utyp = "";
        public static string unitid = "";

        public static string def_password = "";
        public static string Password = "";
        
        public static string mobileno = "";
        public static string fullname = "";
        public static string lastname = "";
        public static string rankname = "";
        public static string billType = "";


        public static int usertype;
        public static int isAROfficer;

        /// <summary>
        /// Static references to live page instances stay null until something assigns them, and a
        /// page stays reachable for as long as its field holds it.
        /// </summary>
        public static Login ActiveMainLayout = null;
        public static Register ActiveMainLayoutR = null;
        public static ARGISMain ActiveMainLayoutARGIS = null;
        public static SYVOLINMain ActiveMainLayoutSYVOLIN = null;
        public static UPAOMain ActiveMainLayoutUPAO = null;
        public static MainCustomDashboard ActiveMainLayoutDASH = null;
        public static ChangePassword ActiveMainLayoutCP = null;
        public static CPBOMain ActiveMainLayoutCPB = null;
        public static BillStatus ActiveMainLayoutBillStatus = null;
        public static ARCAMSMain ActiveMainLayoutARCMAIN = null;
        public static NewGrievance ActiveMainLayoutG = null;
        public static ListOfGrievance ActiveMainLayoutL = null;

        public static GrievanceAttachment ActiveMainLayoutGA = null;
        public static GrievanceDG ActiveMainLayoutDG = null;
        public static GrievanceVigilance ActiveMainLayoutVigilance = null;
        public static ListGrievanceDG ActiveMainLayoutLDG = null;
        public static ListGrievanceVigilance ActiveMainLayoutLDV = null;
        public static INFODMain ActiveMainLayoutI = null;
        public static InfoDOthers ActiveMainLayoutInfoDOthers = null;
        public static InfoAttachmentList ActiveMainLayoutAL = null;
        
        public static ARCADREMain ActiveMainLayoutARC = null;
        public static LormeLin.Modules.ARCADRE.Posting ActiveMainLayoutPost = null;
        public static LormeLin.Modules.ARCADRE.Promotion ActiveMainLayoutProm = null;
        public static LormeLin.Modules.ARCADRE.CR ActiveMainLayoutCRue = null;
        public static LormeLin.Modules.ARCADRE.ObsCR ActiveMainLayoutObsCr = null;
        public static LormeLin.Modules.ARCADRE.GapCR ActiveMainLayoutGapCr = null;
        public static LormeLin.Modules.ARCADRE.ReceiptConfirmation ActiveMainLayoutRC = null;

        public static LormeLin.Modules.ARCAMS.Posting ActiveMainLayoutPosting = null;
        public static LormeLin.Modules.ARCAMS.Promotion ActiveMainLayoutPromotion = null;
        public static LormeLin.Modules.ARCAMS.ServiceRecord ActiveMainLayoutServiceRecord = null;
        public static LormeLin.Modules.ARCAMS.MACP ActiveMainLayoutMACP = null;
        public static LormeLin.Modules.ARCAMS.LeaveDetails ActiveMainLayoutLeave = null;
        public static LormeLin.Modules.ARCAMS.Deputation ActiveMainLayoutDeputation = null;

        public static ResetPassword ActiveMainLayoutResetPassword = null;

        public static ForgotPassword ActiveMainLayoutForgotPassword = null;

        public static ReportProblem ActiveMainLayoutReportProblem = null;


        bool flag = true;
        UserInfo userData = new UserInfo();
        public App()
        {
            InitializeComponent();

            // checkPermissions is async void, so the constructor continues and sets MainPage
            // before the permission result is known; any exception is swallowed inside that
            // method.
            checkPermissions();
            
            MainPage = new NavigationPage(new Login());
        }
        async void checkPermissions()
        {
            try
            {
                // A request is made only when Storage is not already Granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The result of the rationale query is discarded.
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    status = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }
            }
            catch (System.Exception e)
            {
               
            }
        }
        /// <summary>
        /// Fetches url, saves it in the "download" area under fullFileName (null becomes ""), and
        /// shows a local notification when a path comes back. It returns that path, null if the
        /// provider returned null, or "error" if anything threw.
        /// </summary>
        public static string DownloadFileFromUrl(string url,string fullFileName)
        {
            try
            {
                ILocalFileProvider fileProvider = DependencyService.Get<ILocalFileProvider>();

                HttpClient httpClient = new HttpClient();

                // Task.Run runs the async call off the caller's synchronization context, so
                // blocking on .Result here does not wait on a continuation queued to that same
                // context. A failure surfaces as an AggregateException, which the catch below
                // turns into "error".
                var pdfStream = Task.Run(() => httpClient.GetStreamAsync(url)).Result;

                var filePath = Task.Run(() => fileProvider.SaveFileToDisk(pdfStream, fullFileName ?? "", "download")).Result;
                pdfStream.Dispose();
                httpClient.Dispose();

                
                    if (filePath != null)
                    {
                        CrossLocalNotifications.Current.Show("Downloaded", "File has been downloaded successfully");
                        return filePath;
                    }
                    
                   
                    return filePath;
                
            }catch(Exception ae)
            {
                return "error";
            }
            
        }
        /// <summary>
        /// Saves an already-open stream as filename + "." + ext in the "download" area, so "report"
        /// and "pdf" give "report.pdf". A null path or any exception yields "error". The stream is
        /// not disposed here.
        /// </summary>
        public static string DownloadFileFromDB(Stream data, string filename, string ext)
        {
            try
            {
                ILocalFileProvider fileProvider = DependencyService.Get<ILocalFileProvider>();

                var filePath = Task.Run(() => fileProvider.SaveFileToDisk(data, filename + "." + ext, "download")).Result;


                if (filePath != null)
                {
                    return filePath;
                }

                return "error";

            }
            catch (Exception ae)
            {
                return "error";
            }

        }

        /// <summary>
        /// Same as DownloadFileFromDB except for the "view" tag passed to the provider; no
        /// notification is shown.
        /// </summary>
        public static string ViewFileFromDB(Stream data, string filename, string ext)
        {
            try
            {
                ILocalFileProvider fileProvider = DependencyService.Get<ILocalFileProvider>();

                var filePath = Task.Run(() => fileProvider.SaveFileToDisk(data, filename + "." + ext, "view")).Result;


                if (filePath != null)
                {
                    return filePath;
                }

                return "error";

            }
            catch (Exception ae)
            {
                return "error";
            }

        }
        protected override void OnStart()
        {
            // Handle when your app starts

        }



        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes

        }
    }
}

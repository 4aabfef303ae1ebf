/*
 * Builds the app's main menu shell, a MasterDetailPage whose flyout list (MasterPage.ListView)
 * picks which page fills the Detail area. Both constructors load XAML, close the flyout and
 * subscribe ListView_ItemSelected. The parameterless one starts on MainCustomDashboard, while the
 * one taking a DashboardMenuItem lets goToPage choose the first page from its Id.
 * MainCustomDashboard's tile handlers use that second constructor to push a new Dashboard. Menu
 * Ids are plain integers shared between this file's switches and the tile handlers, so a page
 * opens only when the Id matches a case.
 */
using Newtonsoft.Json;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : MasterDetailPage
    {
        /// <summary>
        /// Starts with the parameterless MainCustomDashboard, which also sends its version request
        /// as it is built.
        /// </summary>
        public Dashboard()
        {
            InitializeComponent();
            Detail = new NavigationPage(new MainCustomDashboard());
            IsPresented = false;
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        /// <summary>
        /// arg is read at once by goToPage, so it must not be null. The handler is subscribed only
        /// after goToPage has cleared the selection, so that clearing never reaches
        /// ListView_ItemSelected.
        /// </summary>
        public Dashboard(DashboardMenuItem arg)
        {
            InitializeComponent();
            IsPresented = false;
            goToPage(arg);
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        /// <summary>
        /// Maps the tapped menu item's Id to an action: swap the Detail page, open an external
        /// link, share, confirm logout or reopen the flyout. It is async void only so that case 10
        /// can await the confirmation dialog.
        /// </summary>
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as DashboardMenuItem;
            // Clearing SelectedItem at the end of this method raises ItemSelected again with a
            // null item, and this return ends that second call.
            if (item == null)
                return;

            switch (item.Id)
            {
                case 0:
                    Modules.ARGIS.ARGISMain ARGISMainPage = new Modules.ARGIS.ARGISMain();
                    ARGISMainPage.Title = item.Title;
                    // Each module case wraps a new page in a fresh NavigationPage, so any pages
                    // pushed inside the previous Detail are dropped. Title is set before wrapping
                    // so the navigation bar shows the menu text.
                    Detail = new NavigationPage(ARGISMainPage);
                    IsPresented = false;
                    break;
                case 1:
                    Modules.SYVOLIN.SYVOLINMain SYVOLINMainPage = new Modules.SYVOLIN.SYVOLINMain();
                    SYVOLINMainPage.Title = item.Title;
                    Detail = new NavigationPage(SYVOLINMainPage);
                    IsPresented = false;
                    break;
                case 2:
                    Modules.CPBO.CPBOMain CPBOMainPage = new Modules.CPBO.CPBOMain();
                    CPBOMainPage.Title = item.Title;
                    Detail = new NavigationPage(CPBOMainPage);
                    IsPresented = false;
                    break;
                case 3:
                    Modules.UPAO.UPAOMain UPAOMainPage = new Modules.UPAO.UPAOMain();
                    UPAOMainPage.Title = item.Title;
                    Detail = new NavigationPage(UPAOMainPage);
                    IsPresented = false;
                    break;
                case 4:
                    Modules.ARCAMS.ARCAMSMain ARCAMSMainPage = new Modules.ARCAMS.ARCAMSMain();
                    ARCAMSMainPage.Title = item.Title;
                    Detail = new NavigationPage(ARCAMSMainPage);
                    IsPresented = false;
                    break;
                case 5:
                    var ListOfGrievancePage = new ListOfGrievance();
                    ListOfGrievancePage.Title = item.Title;
                    Detail = new NavigationPage(ListOfGrievancePage);
                    IsPresented = false;
                    break;
                case 6:
                    var INFODMainPage = new Modules.INFO_D.INFODMain();
                    INFODMainPage.Title = item.Title;
                    Detail = new NavigationPage(INFODMainPage);
                    IsPresented = false;
                    break;
                case 7:
                    var ListGrievanceDGPage = new Modules.GRIEVANCEDG.ListGrievanceDG();
                    ListGrievanceDGPage.Title = item.Title;
                    Detail = new NavigationPage(ListGrievanceDGPage);
                    IsPresented = false;
                    break;
                case 8:
                    var ARCADREMainPage = new Modules.ARCADRE.ARCADREMain();
                    ARCADREMainPage.Title = item.Title;
                    Detail = new NavigationPage(ARCADREMainPage);
                    IsPresented = false;
                    break;
                case 9:
                    var changePasswordPage = new ChangePassword(0);
                    changePasswordPage.Title = item.Title;
                    Detail = new NavigationPage(changePasswordPage);
                    IsPresented = false;
                    break;
                case 10:
                    // The flyout is closed after the dialog whatever the answer. On "No" the
                    // current Detail stays.
                    if (await DisplayAlert("Logout", "Are you sure?", "Yes", "No"))
                    {
                        // After this call the app's root page is Login, so this Dashboard is no
                        // longer on screen.
                        OnLogout();
                    }
                    IsPresented = false;
                    break;
                case 11:
                    // Id 11 is the only case that opens the flyout rather than closing it.
                    IsPresented = true;
                    break;
                case 12:
                    // Ids 12 to 17 only hand an absolute URI to the platform's opener. Detail and
                    // the flyout state are left as they are.
                    Device.OpenUri(new Uri("https://www.force-portal.example/", UriKind.Absolute));
                    break;
                case 13:
                    Device.OpenUri(new Uri("https://www.twitter.com/example_account/", UriKind.Absolute));
                    break;
                case 14:
                    Device.OpenUri(new Uri("https://www.facebook.com/ExamplePage/", UriKind.Absolute));
                    break;
                case 15:
                    Device.OpenUri(new Uri("https://www.school-portal.example/", UriKind.Absolute));
                    break;
                case 16:
                    Device.OpenUri(new Uri("https://bhavishya.nic.in/Index.aspx", UriKind.Absolute));
                    break;
                case 17:
                    Device.OpenUri(new Uri("https://www.cra-nsdl.com/CRA/", UriKind.Absolute));
                    break;
                case 18:
                    // The int constructor of MainCustomDashboard sends a GETPDF request with this
                    // number as pdf_id and shows progress. Id 18 passes 16 and Id 22 passes 14.
                    var userManualPage = new MainCustomDashboard(16);
                    userManualPage.Title = item.Title;
                    Detail = new NavigationPage(userManualPage);
                    IsPresented = false;
                    break;
                case 19:
                    var InfoDOthersPage = new Modules.INFO_D.InfoDOthers();
                    InfoDOthersPage.Title = item.Title;
                    Detail = new NavigationPage(InfoDOthersPage);
                    IsPresented = false;
                    break;
                case 20:
                    var ListGrievanceVigilancePage = new Modules.VIGILANCE.ListGrievanceVigilance();
                    ListGrievanceVigilancePage.Title = item.Title;
                    Detail = new NavigationPage(ListGrievanceVigilancePage);
                    IsPresented = false;
                    break;
                case 21:
                    // The share call is not awaited, so the flyout closes without waiting for the
                    // share sheet.
                    OnShare();
                    IsPresented = false;
                    break;
                case 22:
                    // Unlike the other page cases, no Title is set here.
                    var faqPage = new MainCustomDashboard(14);
                    Detail = new NavigationPage(faqPage);
                    IsPresented = false;
                    break;
                // Any unmatched Id just closes the flyout.
                default:
                    IsPresented = false;
                    break;
            }

            // ListView raises ItemSelected only when the selection changes, so clearing it lets
            // the same row be tapped again.
            MasterPage.ListView.SelectedItem = null;
        }

        /// <summary>
        /// Covers only Ids 0 to 9 and 20, with the same page setup as the tap handler. Any other Id
        /// falls to default, which only closes the flyout. It runs from the second constructor
        /// before the handler is subscribed.
        /// </summary>
        private void goToPage(DashboardMenuItem item)
        {
            switch (item.Id)
            {
                case 0:
                    Modules.ARGIS.ARGISMain ARGISMainPage = new Modules.ARGIS.ARGISMain();
                    ARGISMainPage.Title = item.Title;
                    Detail = new NavigationPage(ARGISMainPage);
                    IsPresented = false;
                    break;
                case 1:
                    Modules.SYVOLIN.SYVOLINMain SYVOLINMainPage = new Modules.SYVOLIN.SYVOLINMain();
                    SYVOLINMainPage.Title = item.Title;
                    Detail = new NavigationPage(SYVOLINMainPage);
                    IsPresented = false;
                    break;
                case 2:
                    Modules.CPBO.CPBOMain CPBOMainPage = new Modules.CPBO.CPBOMain();
                    CPBOMainPage.Title = item.Title;
                    Detail = new NavigationPage(CPBOMainPage);
                    IsPresented = false;
                    break;
                case 3:
                    Modules.UPAO.UPAOMain UPAOMainPage = new Modules.UPAO.UPAOMain();
                    UPAOMainPage.Title = item.Title;
                    Detail = new NavigationPage(UPAOMainPage);
                    IsPresented = false;
                    break;
                case 4:
                    Modules.ARCAMS.ARCAMSMain ARCAMSMainPage = new Modules.ARCAMS.ARCAMSMain();
                    ARCAMSMainPage.Title = item.Title;
                    Detail = new NavigationPage(ARCAMSMainPage);
                    IsPresented = false;
                    break;
                case 5:
                    var ListOfGrievancePage = new ListOfGrievance();
                    ListOfGrievancePage.Title = item.Title;
                    Detail = new NavigationPage(ListOfGrievancePage);
                    IsPresented = false;
                    break;
                case 6:
                    var INFODMainPage = new Modules.INFO_D.INFODMain();
                    INFODMainPage.Title = item.Title;
                    Detail = new NavigationPage(INFODMainPage);
                    IsPresented = false;
                    break;
                case 7:
                    var ListGrievanceDGPage = new Modules.GRIEVANCEDG.ListGrievanceDG();
                    ListGrievanceDGPage.Title = item.Title;
                    Detail = new NavigationPage(ListGrievanceDGPage);
                    IsPresented = false;
                    break;
                case 8:
                    var ARCADREMainPage = new Modules.ARCADRE.ARCADREMain();
                    ARCADREMainPage.Title = item.Title;
                    Detail = new NavigationPage(ARCADREMainPage);
                    IsPresented = false;
                    break;
                case 9:
                    var changePasswordPage = new ChangePassword(0);
                    changePasswordPage.Title = item.Title;
                    Detail = new NavigationPage(changePasswordPage);
                    IsPresented = false;
                    break;
                case 20:
                    var ListGrievanceVigilancePage = new Modules.VIGILANCE.ListGrievanceVigilance();
                    ListGrievanceVigilancePage.Title = item.Title;
                    Detail = new NavigationPage(ListGrievanceVigilancePage);
                    IsPresented = false;
                    break;
                default:
                    IsPresented = false;
                    break;
            }

            // Clearing the selection here raises no handler call, because the subscription comes
            // afterwards.
            MasterPage.ListView.SelectedItem = null;
        }

        /// <summary>
        /// Replaces Application.Current.MainPage, so every navigation stack below the old root page
        /// is discarded along with it.
        /// </summary>
        public void OnLogout()
        {
            Application.Current.MainPage = new NavigationPage(new Login());
        }

        /// <summary>
        /// Sends a title and a store link through Plugin.Share's system share sheet. The returned
        /// task is not awaited.
        /// </summary>
        private void OnShare()
        {
            CrossShare.Current.Share(new ShareMessage
            {
                Title = "Link of AR QUARENEX App",
                Text = "https://play.google.com/store/apps/details?id=com.example.mobileapp"
            });
        }
    }
}

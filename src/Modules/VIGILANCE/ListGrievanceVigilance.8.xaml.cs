using Newtonsoft.Json;
using LormeLin.Modules.VIGILANCE.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LormeLin.Modules.VIGILANCE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGrievanceVigilance : ContentPage
    {
        /// <summary>
        /// Kept in step with startpicker: setting a new value also moves the picker, and an
        /// unchanged value is skipped so the picker is not reset to the date it already shows.
        /// </summary>
        DateTime FromDate
        {
            set
            {
                if (mDate != value)
                {
                    mDate = value;
                    startpicker.Date = mDate;
                    onPropertyChanged();
                }
            }
            get
            {
                return mDate;
            }
        }
        /// <summary>
        /// Mirrors FromDate for the end of the range and drives endpicker the same way.
        /// </summary>
        DateTime ToDate
        {
            set
            {
                if (mTODate != value)
                {
                    mTODate = value;
                    endpicker.Date = mTODate;
                    onPropertyChanged();
                }
            }
            get
            {
                return mTODate;
            }
        }
        DateTime TodayDate
        {
            set
            {
                if (mTODayDate != value)
                {
                    mTODayDate = value;
                    onPropertyChanged();
                }
            }
            get
            {
                return mTODayDate;
            }
        }
        /// <summary>
        /// Server filter code sent in the list request; this page sets "1" for a date range and "2"
        /// for a single date, and those are the only two values it uses.
        /// </summary>
        private string FilterType
        {
            set
            {
                if (mFilterType != value)
                {
                    mFilterType = value;
                }
            }
            get
            {
                return mFilterType;
            }
        }
        /// <summary>
        /// Display and request strings rebuilt by hand whenever the dates or the filter change;
        /// nothing recomputes them from FromDate or ToDate on its own.
        /// </summary>
        public string FromDateTime { set; get; }
        /// <summary>
        /// Server copies use "dd-MM-yyyy" while the label copies use "dd-MMM-yyyy"; for 5 March
        /// 2024 that is "05-03-2024" against "05-Mar-2024".
        /// </summary>
        public string FromDateTime1 { set; get; }
        public string UToDateTime { set; get; }
        public string UToDateTime1 { set; get; }
        public string DateFromTos { set; get; }
        public string DateFromTos1 { set; get; }
        public string DaysBetween { set; get; }
        public string DaysBetween1 { set; get; }
        string mEmployeeid { get; }
        string mEmpcadre { get; }
        string mEmpName { get; }
        string mEmpDesignation { get; }
        string mEmpCircle { get; }
        string mEmpCode { get; }
        string mEmpDate { get; }
        string mEmpcadreId { get; }
        string mEmpCircleId { get; }
        string mEmpMobileNumber { get; }
        string mEmpCircleType { get; }
        public DateTime Date { get; set; }
        public DateTime mDate { set; get; }
        public DateTime mTODate { set; get; }
        public DateTime mTODayDate { set; get; }
        public string mFilterType { set; get; }
        ActivityIndicator indicator;
        ObservableCollection<ViewGrievanceVigilanceSubmitted> MyList { get; set; }
        public List<ViewGrievanceVigilanceSubmitted> ViewGrievance { get; set; }
        /// <summary>
        /// Reads the signed-in employee's details from Preferences; any key that was never stored
        /// comes back as "DefaultKey" and is sent to the server as that text.
        /// </summary>
        public ListGrievanceVigilance()
        {
            InitializeComponent();
            mEmployeeid = Preferences.Get("EmployeeId", "DefaultKey");
            mEmpcadre = Preferences.Get("Cadre", "DefaultKey");
            mEmpcadreId = Preferences.Get("CadreId", "DefaultKey");
            mEmpName = Preferences.Get("Name", "DefaultKey");
            mEmpDesignation = Preferences.Get("Designation", "DefaultKey");
            mEmpCircle = Preferences.Get("CircleDesc", "DefaultKey");
            mEmpCode = Preferences.Get("Code", "DefaultKey");
            mEmpDate = Preferences.Get("Date", "DefaultKey");
            mEmpCircleId = Preferences.Get("CircleId", "DefaultKey");
            mEmpMobileNumber = Preferences.Get("MobileNumber", "DefaultKey");
            mEmpCircleType = Preferences.Get("CircleTypes", "DefaultKey");
            lblheadName.Text = mEmpName;
            // Must come after mEmpDesignation is read above, because the heading is looked up from
            // it.
            lblheaddesignation.Text = GetDesignationHead;
            // Both ends start at today, so the first load asks for a range of one day with filter
            // "1".
            TodayDate = DateTime.Today;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            FilterType = "1";
            FromDateTime = FromDate.ToString("dd-MMM-yyyy");
            UToDateTime = ToDate.ToString("dd-MMM-yyyy");
            FromDateTime1 = FromDate.ToString("dd-MM-yyyy");
            UToDateTime1 = ToDate.ToString("dd-MM-yyyy");
            DateFromTos = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DateFromTos1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            DaysBetween = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DaysBetween1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            lblbetweendays.Text = DaysBetween1;
        }
        /// <summary>
        /// Request body for the list call; property names become the JSON keys the server receives.
        /// </summary>
        internal class ViewGrievanceClass
        {
            public string EmployeeId { get; set; }
            public string Cadre { get; set; }
            public string CircleId { get; set; }
            public string FilterType { get; set; }
            public string FromDate { get; set; }
            public string ToDate { get; set; }
        }
        /// <summary>
        /// Request body for withdrawing one grievance; GrievanceId is an int, so the number is
        /// parsed before sending.
        /// </summary>
        internal class DeleteGrievanceClass
        {
            public string EmployeeId { get; set; }
            public string Cadre { get; set; }
            public string CircleId { get; set; }
            public int GrievanceId { get; set; }
        }
        /// <summary>
        /// Outside English the designation is swapped for its Hindi name from DesignationMaster; if
        /// no entry matches, FirstOrDefault gives null and the heading is left empty.
        /// </summary>
        string GetDesignationHead
        {
            get
            {
                string result = mEmpDesignation;
                var currentLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                if (currentLanguage != "en")
                {
                    result = Commonconstants.DesignationMaster.Where(a => a.designationName == mEmpDesignation).Select(b => b.designationNameHindi).FirstOrDefault();
                }
                return result;
            }
        }
        /// <summary>
        /// Reloads the list every time the page comes into view, including on return from pages
        /// pushed from here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetGrievanceVigilanceSubmitted();
        }
        /// <summary>
        /// Sends a fresh collection with a spinner in the list header, then posts the current
        /// filter and dates and appends every returned grievance. Only Wi-Fi or cellular profiles
        /// make the call; with neither, the list stays empty and the spinner keeps running.
        /// </summary>
        void GetGrievanceVigilanceSubmitted()
        {
            try
            {
                this.IsBusy = true;
                // A new collection each time, so entries from an earlier load are never kept.
                MyList = new ObservableCollection<ViewGrievanceVigilanceSubmitted>();
                listData.ItemsSource = MyList;
                indicator = new ActivityIndicator();
                indicator.VerticalOptions = LayoutOptions.CenterAndExpand;
                indicator.HorizontalOptions = LayoutOptions.CenterAndExpand;
                indicator.Color = Color.FromHex("#762114");
                indicator.IsRunning = true;
                listData.Header = indicator;
                // Runs before the request below, on the same thread.
                App.GetDataFromServerAll();
                try
                {
                    // Wi-Fi is checked first, so a device with both Wi-Fi and cellular takes this
                    // branch; the cellular branch sends the same request.
                    if (Xamarin.Essentials.Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                    {
                        // The list URL is read on each call, not cached.
                        Uri u = new Uri(AppUrlData.getViewGrievanceSubmittedListNewURL());
                        ViewGrievanceClass a = new ViewGrievanceClass();
                        a.EmployeeId = mEmployeeid;
                        a.Cadre = mEmpcadreId;
                        a.CircleId = mEmpCircleId;
                        a.FilterType = FilterType;
                        a.FromDate = FromDateTime1;
                        a.ToDate = UToDateTime1;
                        WebRequest webRequest = WebRequest.Create(u);
                        webRequest.Method = "post";
                        webRequest.ContentType = "application/json";
                        string postdata = JsonConvert.SerializeObject(a);
                        byte[] requestWrittenBytes = Encoding.UTF8.GetBytes(postdata);
                        // ContentLength has to match the UTF-8 byte count, not the string length,
                        // or non-ASCII names would cut the body short.
                        webRequest.ContentLength = requestWrittenBytes.Length;
                        using (Stream serverStream = webRequest.GetRequestStream())
                        {
                            serverStream.Write(requestWrittenBytes, 0, requestWrittenBytes.Length);
                            // GetResponse is called inside the request-stream block, so the body
                            // is written before the response is read.
                            WebResponse webResponse = webRequest.GetResponse();
                            using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                string contents = responseReader.ReadToEnd();
                                ViewGrievanceVigilanceResponse StudentListResponse = JsonConvert.DeserializeObject<ViewGrievanceVigilanceResponse>(contents);
                                // Status is compared as the string "200"; any other value, or a
                                // missing one, is treated as no data.
                                if (StudentListResponse.Status == "200")
                                {
                                    if (StudentListResponse.ViewGrievance == null || StudentListResponse.ViewGrievance.Count == 0)
                                    {
                                        // DisplayAlert is not awaited, so the method keeps running
                                        // while the alert is on screen.
                                        DisplayAlert(Commonconstants.NodataFoundmessage, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                                        indicator.IsRunning = false;
                                    }
                                    else
                                    {
                                        // Items are added one at a time so the observable
                                        // collection raises a change for each; the spinner is
                                        // stopped inside the loop, so it only stops if at least
                                        // one item arrives.
                                        for (int i = 0; i < StudentListResponse.ViewGrievance.Count; i++)
                                        {
                                            MyList.Add(StudentListResponse.ViewGrievance[i]);
                                            listData.ItemsSource = MyList;
                                            indicator.IsRunning = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // On this path the spinner is left running.
                                    DisplayAlert(Commonconstants.NodataFoundmessage, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                                }
                            }
                        }
                    }
                    else if (Xamarin.Essentials.Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular))
                    {
                        Uri u = new Uri(AppUrlData.getViewGrievanceSubmittedListNewURL());
                        ViewGrievanceClass a = new ViewGrievanceClass();
                        a.EmployeeId = mEmployeeid;
                        a.Cadre = mEmpcadreId;
                        a.CircleId = mEmpCircleId;
                        a.FilterType = FilterType;
                        a.FromDate = FromDateTime1;
                        a.ToDate = UToDateTime1;
                        WebRequest webRequest = WebRequest.Create(u);
                        webRequest.Method = "post";
                        webRequest.ContentType = "application/json";
                        string postdata = JsonConvert.SerializeObject(a);
                        byte[] requestWrittenBytes = Encoding.UTF8.GetBytes(postdata);
                        webRequest.ContentLength = requestWrittenBytes.Length;
                        using (Stream serverStream = webRequest.GetRequestStream())
                        {
                            serverStream.Write(requestWrittenBytes, 0, requestWrittenBytes.Length);
                            WebResponse webResponse = webRequest.GetResponse();
                            using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                string contents = responseReader.ReadToEnd();
                                ViewGrievanceVigilanceResponse StudentListResponse = JsonConvert.DeserializeObject<ViewGrievanceVigilanceResponse>(contents);
                                if (StudentListResponse.Status == "200")
                                {
                                    if (StudentListResponse.ViewGrievance == null || StudentListResponse.ViewGrievance.Count == 0)
                                    {
                                        DisplayAlert(Commonconstants.NodataFoundmessage, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                                        indicator.IsRunning = false;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < StudentListResponse.ViewGrievance.Count; i++)
                                        {
                                            MyList.Add(StudentListResponse.ViewGrievance[i]);
                                            listData.ItemsSource = MyList;
                                            indicator.IsRunning = false;
                                        }
                                    }
                                }
                                else
                                {
                                    DisplayAlert(Commonconstants.NodataFoundmessage, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DisplayAlert(Commonconstants.UnabletofetchdatafromServer, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                }
                // Reached after the inner catch as well, so the busy flag is cleared whether the
                // request worked or failed.
                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                DisplayAlert(Commonconstants.ErrorHasOccueredtitle, Commonconstants.Pleasetryagain, Commonconstants.Ok);
                // Only reached if the setup above throws; indicator is null if that happens before
                // it is created, and this line then throws too.
                indicator.IsRunning = false;
            }
        }
        /// <summary>
        /// Returning false hands the back press to the default handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
        public void showprogressring(object sender, EventArgs args)
        {
            this.IsBusy = true;
        }
        public void stopprogressring()
        {
            this.IsBusy = false;
        }
        /// <summary>
        /// Same backing fields and pickers as FromDate and ToDate, so setting either name changes
        /// the same state.
        /// </summary>
        public DateTime DatePickerStart
        {
            set
            {
                if (mDate != value)
                {
                    mDate = value;
                    startpicker.Date = mDate;
                    onPropertyChanged();
                }
            }
            get
            {
                return mDate;
            }
        }
        public DateTime DatePickerTo
        {
            set
            {
                if (mTODate != value)
                {
                    mTODate = value;
                    endpicker.Date = mTODate;
                    onPropertyChanged();
                }
            }
            get
            {
                return mTODate;
            }
        }
        /// <summary>
        /// Passes straight to the base class; async adds nothing because nothing is awaited.
        /// </summary>
        protected async override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
        /// <summary>
        /// Resets the filters and reloads before navigating, so the list is already back in its
        /// default state on return.
        /// </summary>
        async void btnHome_Clicked(System.Object sender, System.EventArgs e)
        {
            setRadioButtonFalse();
            await Navigation.PushAsync(new VigilanceMenu());
        }
        /// <summary>
        /// Replaces the whole navigation stack with the login page, so Back cannot return to this
        /// screen after logout.
        /// </summary>
        void LogoutBtn(System.Object sender, System.EventArgs e)
        {
            Preferences.Set("LoggininFlag", "false");
            Application.Current.MainPage = new NavigationPage(new LormeLin.Login());
        }
        async void HomeBtn(System.Object sender, System.EventArgs e)
        {
            setRadioButtonFalse();
            await Navigation.PushAsync(new DashboardUserTab());
        }
        /// <summary>
        /// Puts the page back in its default state: range filter "1" from today to today, the
        /// withdraw panel hidden, the list shown, and the grievance number cleared. It finishes
        /// with a fresh server load.
        /// </summary>
        public void setRadioButtonFalse()
        {
            Frames.IsVisible = false;
            listData.IsVisible = true;
            Fromframe.IsVisible = false;
            Toframe.IsVisible = false;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            // Only the "dd-MMM-yyyy" strings are rebuilt here; FromDateTime1 and UToDateTime1 keep
            // their last values, and those are what the reload sends.
            FromDateTime = FromDate.ToString("dd-MMM-yyyy");
            UToDateTime = ToDate.ToString("dd-MMM-yyyy");
            DateFromTos = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DateFromTos1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            DaysBetween = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DaysBetween1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            lblbetweendays.Text = DaysBetween1;
            txtSbjct.Text = "";
            FilterType = "1";
            this.GetGrievanceVigilanceSubmitted();
        }
        /// <summary>
        /// Withdraws the grievance whose number is typed in txtSbjct. On success the list is
        /// cleared and rebuilt through setRadioButtonFalse.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // Only null is caught here. Empty or non-numeric text makes int.Parse throw, and the
            // catch below reports it as a server failure.
            if (txtSbjct.Text != null)
            {
                // The withdraw panel stays on and the list stays hidden while the call runs; only
                // a successful withdraw switches them back.
                Frames.IsVisible = true;
                listData.IsVisible = false;
                try
                {
                    Uri u = new Uri(AppUrlData.getDeleteGrievanceNewURL());
                    DeleteGrievanceClass a = new DeleteGrievanceClass();
                    a.EmployeeId = mEmployeeid;
                    a.Cadre = mEmpcadreId;
                    a.CircleId = mEmpCircleId;
                    // int.Parse uses the current culture and throws on text that is not a number
                    // or is too large for an int.
                    a.GrievanceId = int.Parse(txtSbjct.Text);
                    WebRequest webRequest = WebRequest.Create(u);
                    webRequest.Method = "post";
                    webRequest.ContentType = "application/json";
                    string postdata = JsonConvert.SerializeObject(a);
                    byte[] requestWrittenBytes = Encoding.UTF8.GetBytes(postdata);
                    webRequest.ContentLength = requestWrittenBytes.Length;
                    using (Stream serverStream = webRequest.GetRequestStream())
                    {
                        serverStream.Write(requestWrittenBytes, 0, requestWrittenBytes.Length);
                        WebResponse webResponse = webRequest.GetResponse();
                        using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            string contents = responseReader.ReadToEnd();
                            // The withdraw reply is read with the list response type; only its
                            // Status is used.
                            ViewGrievanceVigilanceResponse StudentListResponse = JsonConvert.DeserializeObject<ViewGrievanceVigilanceResponse>(contents);
                            if (StudentListResponse.Status == "200")
                            {
                                txtSbjct.Text = "";
                                // Cleared before setRadioButtonFalse even though that method makes
                                // a new collection, so the old entries do not stay visible
                                // meanwhile.
                                MyList.Clear();
                                listData.ItemsSource = MyList;
                                setRadioButtonFalse();
                            }
                            else
                            {
                                App.playbeep();
                                DisplayAlert("No records found", Commonconstants.Pleasetryagain, Commonconstants.Ok);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    App.playbeep();
                    DisplayAlert("Unable to fetch data from server", Commonconstants.Pleasetryagain, Commonconstants.Ok);
                }
            }
            else
            {
                App.playbeep();
                DisplayAlert("Error", "Grivance Id not found", "Ok");
            }
        }
        /// <summary>
        /// Switches to the single-date filter "2" and shows the From picker. The list is emptied
        /// but not reloaded here, and ToDate is kept but not shown for this filter.
        /// </summary>
        void FromTap_Tapped(System.Object sender, System.EventArgs e)
        {
            MyList.Clear();
            listData.ItemsSource = MyList;
            Frames.IsVisible = false;
            listData.IsVisible = true;
            FromDate = DateTime.Today;
            // This clears textboxSubject; the withdraw handler reads txtSbjct.
            textboxSubject.Text = "";
            FilterType = "2";
            FromDateTime = FromDate.ToString("dd-MMM-yyyy");
            // Still built from ToDate so UToDateTime is never stale, although the single-date
            // texts below use only FromDateTime.
            UToDateTime = ToDate.ToString("dd-MMM-yyyy");
            DateFromTos = FromDateTime;
            DateFromTos1 = FromDateTime;
            DaysBetween = "on " + FromDateTime;
            DaysBetween1 = "for the date of " + FromDateTime;
            Fromframe.IsVisible = true;
            lblbetweendays.Text = DaysBetween1;
        }
        /// <summary>
        /// Switches to the range filter "1" with both ends reset to today and shows the To picker.
        /// The list is emptied but not reloaded.
        /// </summary>
        void BetweenDateTap_Tapped(System.Object sender, System.EventArgs e)
        {
            MyList.Clear();
            listData.ItemsSource = MyList;
            Frames.IsVisible = false;
            listData.IsVisible = true;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            textboxSubject.Text = "";
            FilterType = "1";
            FromDateTime = FromDate.ToString("dd-MMM-yyyy");
            UToDateTime = ToDate.ToString("dd-MMM-yyyy");
            DateFromTos = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DateFromTos1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            DaysBetween = "between (" + FromDateTime + " and " + UToDateTime + ")";
            DaysBetween1 = "with last date of " + FromDateTime + " and " + UToDateTime;
            Toframe.IsVisible = true;
            lblbetweendays.Text = DaysBetween1;
        }
        /// <summary>
        /// Looks in the page's own resources first, then in the application's; a key found in
        /// neither returns null.
        /// </summary>
        object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            Application.Current.Resources.TryGetValue(key, out value);
            return value;
        }
        /// <summary>
        /// Builds the row layout in code: date at the top right, then the wrapped remarks, then the
        /// officer on the left and the coloured status on the right. The binding paths must match
        /// the item's property names exactly, since a path that does not match just shows nothing.
        /// </summary>
        DataTemplate CreateGrievanceItemTemplate()
        {
            return new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();
                Grid grid = new Grid();
                grid.Padding = new Thickness(2);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                StackLayout borderLayout = new StackLayout();
                // Casting the lookup to Color throws if "listBorderColor" is not found in either
                // resource dictionary; the other Color casts below behave the same way.
                borderLayout.BackgroundColor = (Color)FindStaticResource("listBorderColor");

                StackLayout contentLayout = new StackLayout();
                contentLayout.BackgroundColor = Color.White;
                // A 5-unit margin inside the coloured outer layout leaves a border of that colour
                // around the white card.
                contentLayout.Margin = new Thickness(5, 5, 5, 5);

                StackLayout dateLayout = new StackLayout();
                dateLayout.Margin = new Thickness(5, 5, 5, 5);
                dateLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
                Label lblDate = new Label();
                // Each binding is a property path on the bound item, not a fixed value.
                lblDate.SetBinding(Label.TextProperty, "datetime");
                lblDate.TextColor = (Color)FindStaticResource("labelColor");
                lblDate.Style = (Style)FindStaticResource("listviewlabel");
                lblDate.FontSize = 15;
                dateLayout.Children.Add(lblDate);
                contentLayout.Children.Add(dateLayout);

                StackLayout remarksLayout = new StackLayout();
                remarksLayout.Margin = new Thickness(5, 5, 5, 5);
                Label lblRemarks = new Label();
                lblRemarks.SetBinding(Label.TextProperty, "statusremarks");
                lblRemarks.Style = (Style)FindStaticResource("backgroundStyle");
                lblRemarks.FontSize = 17;
                lblRemarks.TextColor = (Color)FindStaticResource("btnColorRegister");
                lblRemarks.LineBreakMode = LineBreakMode.WordWrap;
                remarksLayout.Children.Add(lblRemarks);
                contentLayout.Children.Add(remarksLayout);

                StackLayout statusLayout = new StackLayout();
                statusLayout.Margin = new Thickness(5, 5, 5, 5);
                statusLayout.Orientation = StackOrientation.Horizontal;
                Label lblAuthName = new Label();
                lblAuthName.SetBinding(Label.TextProperty, "authname");
                lblAuthName.Style = (Style)FindStaticResource("listviewlabel");
                lblAuthName.TextColor = (Color)FindStaticResource("labelColor");
                lblAuthName.FontSize = 15;
                lblAuthName.FontAttributes = FontAttributes.Bold;
                lblAuthName.HorizontalOptions = LayoutOptions.StartAndExpand;
                statusLayout.Children.Add(lblAuthName);
                Label lbl_status = new Label();
                lbl_status.StyleId = "lbl_status";
                lbl_status.SetBinding(Label.TextProperty, "status");
                lbl_status.Style = (Style)FindStaticResource("listviewlabel");
                // Colour comes from the item's statusColor, so each status shows its own colour
                // without code here.
                lbl_status.SetBinding(Label.TextColorProperty, "statusColor");
                // With StartAndExpand on the officer name and EndAndExpand on the status, the two
                // labels share the row and sit at opposite edges.
                lbl_status.HorizontalOptions = LayoutOptions.EndAndExpand;
                statusLayout.Children.Add(lbl_status);
                contentLayout.Children.Add(statusLayout);

                borderLayout.Children.Add(contentLayout);
                grid.Children.Add(borderLayout);
                cell.View = grid;
                return cell;
            });
        }
    }
}

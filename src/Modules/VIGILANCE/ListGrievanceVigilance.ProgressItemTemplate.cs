/*
 * Part of a page that lists submitted vigilance grievances: it holds the page's state and builds
 * the row layout for its list. Properties hold employee details, date-range strings and filter
 * values, and two nested classes group the employee, cadre and circle identifiers with either a
 * filter and date range or a grievance id. CreateProgressItemTemplate builds each row in code and
 * binds its labels to properties of the row item. Its colours and styles come from
 * FindStaticResource, which looks in the page's resources before the application's.
 */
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
    public partial class ListGrievanceVigilance : ContentPage
    {
        /// <summary>
        /// The setter stores the value and calls onPropertyChanged only when the value differs, so
        /// assigning the same date again triggers nothing.
        /// </summary>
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
        /// Wraps mFilterType with the same unchanged-value check as TodayDate, but raises no change
        /// notification.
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
        public string FromDateTime { set; get; }
        public string FromDateTime1 { set; get; }
        public string UToDateTime { set; get; }
        public string UToDateTime1 { set; get; }
        public string DateFromTos { set; get; }
        public string DateFromTos1 { set; get; }
        public string DaysBetween { set; get; }
        public string DaysBetween1 { set; get; }
        /// <summary>
        /// These get-only auto-properties can be assigned only inside a constructor of this class;
        /// otherwise they stay null.
        /// </summary>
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
        /// Groups the employee, cadre and circle identifiers with a filter type and a from/to date
        /// pair, all held as strings.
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
        /// Carries the same three identifiers as ViewGrievanceClass, plus an integer GrievanceId in
        /// place of the filter and dates.
        /// </summary>
        internal class DeleteGrievanceClass
        {
            public string EmployeeId { get; set; }
            public string Cadre { get; set; }
            public string CircleId { get; set; }
            public int GrievanceId { get; set; }
        }
        /// <summary>
        /// Returns the designation as stored when the current culture's two-letter language is
        /// "en". For any other language, such as "hi" from hi-IN, it returns the
        /// designationNameHindi of the first DesignationMaster entry whose designationName matches,
        /// or null if none matches.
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
        /// Has an event-handler signature so it can be wired to UI events. IsBusy is a plain flag,
        /// so one stopprogressring call ends any number of starts.
        /// </summary>
        public void showprogressring(object sender, EventArgs args)
        {
            this.IsBusy = true;
        }
        public void stopprogressring()
        {
            this.IsBusy = false;
        }
        void LogoutBtn(System.Object sender, System.EventArgs e)
        {
            // Clears the stored login flag before replacing the root page, and the new
            // NavigationPage drops the existing navigation stack.
            Preferences.Set("LoggininFlag", "false");
            Application.Current.MainPage = new NavigationPage(new LormeLin.Login());
        }
        /// <summary>
        /// Checks the page's own resources first, so a page-level key hides an application-level
        /// key with the same name. If neither dictionary has the key, TryGetValue leaves value null
        /// and null is returned.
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
        DataTemplate CreateProgressItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // controls and repeats the resource lookups.
            return new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();
                Grid grid = new Grid();
                grid.Padding = new Thickness(2);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                StackLayout borderLayout = new StackLayout();
                // The border colour shows only as a frame, because contentLayout sits inside it
                // with a white background and a 5-unit margin on each side.
                borderLayout.BackgroundColor = (Color)FindStaticResource("listBorderColor");

                StackLayout contentLayout = new StackLayout();
                contentLayout.BackgroundColor = Color.White;
                contentLayout.Margin = new Thickness(5, 5, 5, 5);

                StackLayout dateLayout = new StackLayout();
                dateLayout.Margin = new Thickness(5, 5, 5, 5);
                dateLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
                Label lblDate = new Label();
                // Binding paths are resolved against each row's BindingContext, so a missing
                // property leaves the label empty rather than raising an error.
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
                // StartAndExpand here and EndAndExpand on the status label push the author name to
                // the left and the status to the right of the row.
                lblAuthName.HorizontalOptions = LayoutOptions.StartAndExpand;
                statusLayout.Children.Add(lblAuthName);
                Label lbl_status = new Label();
                lbl_status.StyleId = "lbl_status";
                lbl_status.SetBinding(Label.TextProperty, "status");
                lbl_status.Style = (Style)FindStaticResource("listviewlabel");
                // The status text colour comes from each item's statusColor instead of a fixed
                // resource, so rows can show different colours.
                lbl_status.SetBinding(Label.TextColorProperty, "statusColor");
                lbl_status.HorizontalOptions = LayoutOptions.EndAndExpand;
                statusLayout.Children.Add(lbl_status);
                contentLayout.Children.Add(statusLayout);

                borderLayout.Children.Add(contentLayout);
                // Nesting order is grid, border, content, then the three sections stacked as date,
                // remarks and status.
                grid.Children.Add(borderLayout);
                cell.View = grid;
                return cell;
            });
        }
    }
}

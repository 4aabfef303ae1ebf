// Stands in for another program's code (its COMMON module and vigilance models) that the kept lines of the pieces
// src/Modules/VIGILANCE/ListGrievanceVigilance.Layout.cs and .ProgressItemTemplate.cs name and that nothing in this
// app calls.
// Only the named members, compactly; no data of that program exists here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeLin.Modules.COMMON
{
    public static class Constants
    {
        public const string LABEL_SYMBOL = "LABEL_SYMBOL", LABEL_COLOR = "LABEL_COLOR", LABEL_BACKGROUND_COLOR = "LABEL_BACKGROUND_COLOR";
        public const string RED = "RED", PINK = "PINK", WHITE = "WHITE", FORE_COLOR = "FORE_COLOR", BACK_COLOR = "BACK_COLOR";
    }

    public static class HttpApp
    {
        static readonly Random random = new Random();
        public static string domain = "";
        public static string GenerateString(string chars, int length) =>
            new string(Enumerable.Range(0, length).Select(i => chars[random.Next(chars.Length)]).ToArray());
    }

    public static class ProcessController
    {
        // No web API of that program exists here: nothing is fetched.
        public static Task<T> GetAsync<T>(string url, NameValueCollection parameters) => Task.FromResult(default(T));
    }

    public class BoolToViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace LormeLin.Modules.COMMON.Services
{
    public static class Services
    {
        public enum LanguageTypes { TrainingMessage }
        public static string WebApiUrl = "";
        public static List<object> LanguageData = new List<object>();
        public static void ProcessGetTransData() { } // no translation data to fetch here
        public static string getLabelsOnlyForCurrentLanguage(string key, LanguageTypes type) => key;
    }
}

namespace LormeLin.Modules.COMMON.Model
{
    public static class ConfigCommonModel
    {
        public static string language, UserId, UserName;
        public static string GetTerminology(string key, string fallback) => fallback; // no terminology table here
    }
}

namespace LormeLin.Modules.VIGILANCE.Model
{
    public class GrievanceList
    {
        public int recordcount { get; set; }
        public string istatus { get; set; }
        public bool iresolved { get; set; }
        public string strfont { get; set; }
        public int iradio { get; set; }
        public string strremarksclr { get; set; }
        public bool ibroadcast { get; set; }
        public bool issharevisible { get; set; }
        public bool ishowimage { get; set; }
        public bool ireceiptdatevisible { get; set; }
        public bool iremarksvisible { get; set; }
        public bool ioffvisible { get; set; }
        public bool iready { get; set; }
    }

    public class GrievanceDetailStatus
    {
        public string edata { get; set; }
        public bool ifont { get; set; }
        public bool ireadyForProgress { get; set; }
        public string imagepath { get; set; }
        public Color iColor { get; set; }
        public bool iimagevisible { get; set; }
        public bool inoimagevisible { get; set; }
        public string strstatustype { get; set; }
        public string ipathicon { get; set; }
        public Color iPreviousColor { get; set; }
        public bool iPreviousIsPink { get; set; }
    }
}

namespace LormeLin.Modules.VIGILANCE.Models
{
    public class ViewGrievanceVigilanceSubmitted { }
}

namespace LormeLin.Modules.VIGILANCE
{
    public class DesignationInfo { public string designationName, designationNameHindi; }

    public static class Commonconstants { public static List<DesignationInfo> DesignationMaster = new List<DesignationInfo>(); }
}

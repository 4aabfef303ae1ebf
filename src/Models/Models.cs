/*
 * Data holders for lists, pickers and records in the app, with public get/set properties and no
 * behaviour. Ids are strings in most classes and int in a few, so code comparing ids must match
 * each class's type. The only UI-specific type is Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace LormeLin.Models
{
    public class ListGrievancesProgress
    {
        public string authname { get; set; }
        public string datetime { get; set; }
        public string statusremarks { get; set; }
        public string status { get; set; }
        /// <summary>
        /// A Forms Color, so a list view can bind a row's status colour straight to it.
        /// </summary>
        public Color statusColor { get; set; }
    }

    public class ListGrievancesClosed
    {
        public string gid { get; set; }
        public string date { get; set; }
        public string grievanceDetails { get; set; }
        public string authname { get; set; }
        public string status { get; set; }
    }

    public class UnitList
    {
        public string uid { get; set; }
        public string unitName { get; set; }
    }

    public class Complaint
    {
        /// <summary>
        /// An int id, unlike the string ids of UnitList, Part, Month and Year.
        /// </summary>
        public int cId { get; set; }
        public string cName { get; set; }
    }

    public class SecurityQuestion
    {
        public int sq_id { get; set; }
        public string sq_details { get; set; }
    }

    public class Month
    {
        public string id { get; set; }
        public string monthName { get; set; }
    }

    public class Year
    {
        public string id { get; set; }
        public string yearNo { get; set; }
    }

    public class Part
    {
        public string pId { get; set; }
        public string pName { get; set; }
    }

    public class BillType
    {
        public int tId { get; set; }
        public string tName { get; set; }
    }

    public class BillStatusList
    {
        public string REGTL_NO { get; set; }
        public string BILL_YEAR { get; set; }
        public string BILL_MONTH { get; set; }
        public string BILL_STATUS { get; set; }
        public string MODIFIED_BY { get; set; }
    }

    public class Claims
    {
        /// <summary>
        /// Along with the id and name, a claim holds a url and a fileName for the file it points
        /// to.
        /// </summary>
        public int claimId { get; set; }
        public string claimName { get; set; }
        public string url { get; set; }
        public string fileName { get; set; }
    }

    public class InfoDessiminator
    {
        public int info_id { get; set; }
        public string info_date { get; set; }
        public string info_details { get; set; }
        public string info_giver { get; set; }
        /// <summary>
        /// Has both info_id and id, two separate int fields.
        /// </summary>
        public int id { get; set; }
    }

    public class MacpAcp
    {
        public string Type { get; set; }
        public string dt_grnt { get; set; }
        public string ptO2 { get; set; }
        public string Remarks { get; set; }
    }

    public class ArPTO
    {
        public string Serial { get; set; }
        public string Description { get; set; }
        public string PTO { get; set; }
        public string Date { get; set; }
    }

    public class ArLeave
    {
        public string Type { get; set; }
        public string fromdate { get; set; }
        public string todate { get; set; }
        public string Total { get; set; }
    }

    public class PostingProfile
    {
        public string Unit { get; set; }
        public string TOS { get; set; }
        public string SOS { get; set; }
        public string TOP { get; set; }
        public string Remarks { get; set; }
    }

    public class ArPromotion
    {
        public string Rank { get; set; }
        public string DtOfPromotion { get; set; }
        public string pto { get; set; }
        public string Remarks { get; set; }
    }

    /// <summary>
    /// Has no members, so an instance carries no data.
    /// </summary>
    public class UserInfo
    {
    }
}

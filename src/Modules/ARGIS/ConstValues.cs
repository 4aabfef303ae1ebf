namespace LormeLin.Modules.ARGIS
{
    // Names used by ARGISMain's HttpClient methods; no values came with them, so each is written from its name.
    // The service URL stays empty (relative): nothing in this app calls those methods.
    public static class ConstValues
    {
        public const string WEBSERVICE_SVCURL = "";
        public const string SVC_GETARGISGROUPLOANS = "GetArgisGroupLoans";
        public const string SVC_GETARGISDATA = "GetArgisData";
        public const string TAG_APP_01 = "APP_01";
        public const string TAG_APP_06 = "APP_06";
        public const string TAG_APP_07 = "APP_07";
        public const string TAG_VCH0005 = "VCH0005";
        public const string KEY_TOWNCODE = "towncode";
        public const string KEY_OFFICECODE = "officecode";
        public const string KEY_CITIZENID = "citizenid";
        public const string KEY_ULCODE = "ulcode";
        public const string KEY_STATUS = "status";
        public const string KEY_RESULT = "result";
        public const string KEY_MESSAGE = "message";
        public const string KEY_LOANTYPENAME = "loantypename";
        public const string KEY_REGNO = "regno";
        public const string TAG_ALERT = "Alert";
        public const string TAG_ERROR = "Error";
        public const string FETCH_ERROR = "Unable to fetch data";
        public const string NO_RECORD_FOUND = "No Record Found";
        public const string TAG_BTN_OK = "OK";
        public const string TAG_BTN_TRYAGAIN = "Try Again";
    }
}

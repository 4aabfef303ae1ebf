// Stands in for another program's types that the kept fields of the piece
// src/Modules/GRIEVANCEDG/ListGrievanceDG.Layout.cs name (cont, contDetails, cont1, grievanceProgressList,
// sendGrievanceUpdate) and that nothing in this app calls.
namespace LormeLin.Modules.GRIEVANCEDG
{
    public class HttpResult { }
    public class GrievanceProgress { }
    public class SendgrievanceUpdate { }
}

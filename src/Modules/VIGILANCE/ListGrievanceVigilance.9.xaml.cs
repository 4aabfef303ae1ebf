using System.Net.Http;
using Newtonsoft.Json;
using LormeLin.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
    public partial class ListGrievanceVigilance : ContentPage
    {
    }
}

using System.Net.Http;
using Newtonsoft.Json;
using LormeLin.Data;
using LormeLin.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGrievanceVigilance : ContentPage
    {
    }
}

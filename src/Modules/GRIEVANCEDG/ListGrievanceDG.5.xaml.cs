using LormeLin.Models;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.GRIEVANCEDG
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListGrievanceDG : ContentPage
	{
	}
}

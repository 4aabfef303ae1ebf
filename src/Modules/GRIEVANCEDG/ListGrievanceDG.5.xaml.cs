using LormeLin.Models;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.GRIEVANCEDG
{
	public partial class ListGrievanceDG : ContentPage
	{
	}
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListGrievanceVigilance : ContentPage
	{
    }
}

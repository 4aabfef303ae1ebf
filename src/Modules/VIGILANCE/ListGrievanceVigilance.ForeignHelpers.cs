using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeLin.Modules.VIGILANCE
{
	public partial class ListGrievanceVigilance : ContentPage
	{
		// Loading and DownloadSupport are reached only from code nothing calls; they do nothing.
		System.Threading.Tasks.Task Loading(bool show = false, string text = null) => System.Threading.Tasks.Task.CompletedTask;
		void DownloadSupport() { }
		void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) => OnPropertyChanged(name);
    }
}

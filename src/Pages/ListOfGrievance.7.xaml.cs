using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Application;

namespace LormeLin.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListOfGrievance : ContentPage
	{
		/// <summary>
		/// Page for listing grievances; its content and behavior come from the XAML.
		/// </summary>
		public ListOfGrievance()
		{
			// Must run first: builds the XAML-defined controls this page uses.
			InitializeComponent();
		}
	}
}

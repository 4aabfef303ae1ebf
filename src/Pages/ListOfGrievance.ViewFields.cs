/*
 * Holds, as private fields of the partial ListOfGrievance page, references to its controls: an
 * activity indicator, buttons, images, labels, two list views and several stack layouts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Application;

namespace LormeLin.Pages
{
	public partial class ListOfGrievance : ContentPage
	{
		/// <summary>
		/// Each field here starts as null, since none has an initializer, and dereferencing one
		/// before it is assigned throws NullReferenceException.
		/// </summary>
		private ActivityIndicator ToProgressBar;
		private Button btnaddnewgrievance;
		private Button btnaddrating;
		private Button btnbackfromrating;
		private Button btnrefresh;
		private Image img1;
		private Image img2;
		private Label lblLoad;
		private Label lblheaderrating;
		private Label lblprogressheader;
		private ListView listGrievances;
		private ListView listProgress;
		private StackLayout ForProgress;
		private StackLayout ForProgressBackground;
		private StackLayout panList;
		private StackLayout panListViewInner;
		private StackLayout panListViewInner11;
		private StackLayout panNewRating;
		private StackLayout panlistProgress;
		private StackLayout stackMain;
	}
}

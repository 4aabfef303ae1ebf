/*
 * Code-behind for a Xamarin.Forms content page whose XAML markup is compiled ahead of time.
 */
namespace LormeLin.Pages {
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DashboardDetail : global::Xamarin.Forms.ContentPage {
        
        public DashboardDetail() {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            this.InitializeComponent();
        }
    }
}

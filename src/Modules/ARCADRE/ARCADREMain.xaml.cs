/*
 * Menu page whose handlers either push a new page onto the navigation stack or switch between the
 * main choice panel and a secondary choice panel that has a back control. The visibility of
 * stackBack tells the back-button logic which panel is showing. showProgress and hideProgress
 * toggle an overlay while locking or unlocking the main content.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Share;
using Plugin.Share.Abstractions;
using LormeLin.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace LormeLin.Modules.ARCADRE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARCADREMain : ContentPage
    {
        public ARCADREMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each push handler creates a fresh page instance, so tapping again after returning stacks
        /// another new page.
        /// </summary>
        void onPosting(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Posting());
        }

        void onPromotion(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Promotion());
        }

        /// <summary>
        /// OnGoBack and BackButtonPressed reverse exactly these three flags, so any panel added
        /// here must be reset there too.
        /// </summary>
        void onCROptions(object sender, EventArgs e)
        {
            stackBack.IsVisible= stackChoiceCR.IsVisible = true;
            stackChoice.IsVisible = false;
        }

        void onObsCR(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ObsCR());
        }
        void onGap(object sender, EventArgs e)
        {
            Navigation.PushAsync(new GapCR());
        }

        void onCRDue(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CR());
        }
       

        void onReceiptConfirmation(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ReceiptConfirmation());
        }
        void OnGoBack(object sender, EventArgs e)
        {
            stackBack.IsVisible=stackChoiceCR.IsVisible = false;
            stackChoice.IsVisible = true;
        }
        public void OnDataReceived(object oj)
        {

        }

        public void hideProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = false;
            stackMain.IsEnabled = true;
            ToProgressBar.IsRunning = false;
        }

        /// <summary>
        /// Disabling stackMain ignores taps until hideProgress re-enables it.
        /// </summary>
        public void showProgress()
        {
            ForProgress.IsVisible = ForProgressBackground.IsVisible = true;
            stackMain.IsEnabled = false;
            ToProgressBar.IsRunning = true;
            lblLoad.Text = "Loading...";
        }

        /// <summary>
        /// Returning true marks the press as handled, so Xamarin.Forms performs no default back
        /// navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            return true;
        }

        /// <summary>
        /// Setting MainPage replaces the whole navigation stack with Dashboard instead of popping
        /// this page.
        /// </summary>
        public async Task BackButtonPressed()
        {
            if(stackBack.IsVisible)
            {
                stackBack.IsVisible = stackChoiceCR.IsVisible = false;
                stackChoice.IsVisible = true;
            }
            else
            Application.Current.MainPage = new Dashboard();
        }

       
    }
}

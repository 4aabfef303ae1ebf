/*
 * Builds a XAML-defined page and, on construction, stores the string "test" under the key "id" in
 * the application-wide property dictionary.
 */
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using Newtonsoft.Json;

namespace LormeLin.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BirthdayWish : ContentPage
	{
		public BirthdayWish ()
		{
			InitializeComponent();
            // Runs after InitializeComponent and replaces any earlier "id" entry, because the
            // indexer assignment overwrites an existing key.
            Application.Current.Properties["id"] = "test";
		}
	}
}

/*
 * Handles server replies and loading state for the dashboard page. OnDataReceived hides the
 * loading overlay and parses the reply as JSON. When r_code is "0", it acts on eventTyp: a version
 * reply may show an update alert and sets App.unit, and a PDF reply goes to HandlePdf. HandlePdf
 * decodes the base64 payload and saves it through App when the user chooses, showing progress
 * while it does. showProgress and hideProgress set the same three controls to opposite states.
 */
using System;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using LormeLin.Interfaces;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Threading;
using Android.OS;
using Newtonsoft.Json;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace LormeLin.Pages
{
	public partial class MainCustomDashboard : ContentPage
	{
		/// <summary>
		/// Only Android and iOS have an exit path, so on any other platform a YES answer does
		/// nothing.
		/// </summary>
		public async Task BackButtonPressed()
		{
			bool answer = await DisplayAlert("CLOSE THE APP", "Are you sure?", "YES", "NO");
			if (answer)
			{
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
						break;
					case Device.iOS:
						Thread.CurrentThread.Abort();
						break;
				}
			}
		}
		public void OnDataReceived(object oj)
		{
			// The overlay is hidden before parsing, so it clears even when the reply is malformed
			// or has a non-zero r_code; parse errors and missing keys end in the empty catch.
			hideProgress();
			try
			{
				JObject jsonData = JObject.Parse(oj.ToString());

				if (jsonData["r_code"].ToString() == "0")
				{
					if (jsonData["eventTyp"].ToString() == "GET_VERSION")
					{

						// The two versions are compared as decimals, so a server "1.2" against an
						// app_version of 1.1 shows the alert.
						if(jsonData["version"].ToObject<decimal>() > App.app_version)
						{
							DisplayAlert("UPDATE AVAILABLE","Please update your app !!","OK");
						}

						// Any unit value other than "1" or "0" leaves App.unit unchanged.
						if (jsonData["unit"].ToString() == "1")
						{
							App.unit = 1;
						}
						else if (jsonData["unit"].ToString() == "0")
						{
							App.unit = 0;
						}

					}
					else if (jsonData["eventTyp"].ToString() == "GETPDF")
					{
						
						HandlePdf(jsonData["pdf"].ToString(),jsonData["filename"].ToString());
						return;
					}
					else
					{
						// Reached for any unrecognised eventTyp when r_code is "0"; a non-zero
						// r_code shows no message at all.
						DisplayAlert("Error", "Some error occured", "Ok");
					}
				}

			}
			catch (Exception)
			{
			}
		}

		public void hideProgress()
		{
			this.ForProgress.IsVisible = false;
			// Disabling stackMain blocks input while the overlay is visible.
			this.stackMain.IsEnabled = true;
			this.ToProgressBar.IsRunning = false;
		}
		public void showProgress()
		{
			this.ForProgress.IsVisible = true;
			this.stackMain.IsEnabled = false;
			this.ToProgressBar.IsRunning = true;
			lblLoad.Text = "Loading...";
		}

		private async void HandlePdf(string pdf,string filename)
		{
			var filetype = "pdf";
			byte[] bytes = Convert.FromBase64String(pdf);
			Stream pdfstream = new MemoryStream(bytes);
			// The returned button label picks the branch below, and Cancel or dismissing the sheet
			// matches neither.
			var answer = await DisplayActionSheet("FILE IS READY","Cancel",null,"Download");
			if (answer == "View")
			{
				var filepath = App.ViewFileFromDB(pdfstream,filename,filetype);
				if(filepath == "error")
				{
					await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
					return;
				}
				
				await DependencyService.Get<IOpenFileFromStorage>().OpenFile(filepath);
			}
			else if(answer == "Download")
			{
				showProgress();
				// The string result is checked against "error" to pick which alert to show.
				var downloadres = App.DownloadFileFromDB(pdfstream, filename, filetype);
				if (downloadres == "error")
				{
					await DisplayAlert("Error Downloading", "Please check your internet and try again", "Ok");
				}
				else
				{
					await DisplayAlert("Downloaded", "File has been downloaded successfully.\nPlease go to Internal Storage -> ARSPARSH -> Documents folder to view it.", "OK");
				}
				

				// The overlay stays up until the user dismisses the result alert.
				hideProgress();
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using LormeLin.android;
using Android.Views.InputMethods;

using Android.OS;
using LormeLin.Infrastructure;
using LormeLin.Core.DBModel;
using LormeLin.core;

using LormeLin.Modules.SUPERVISIONWALK;
using LormeLin.Modules.GRIEVANCEDG;

namespace LormeLin.Modules.GRIEVANCEDG {
	public partial class ListGrievanceDG : ContentPage {

		private StackLayout stackMain;
		private StackLayout panList;
		private StackLayout panListViewInner11;
		private Button btnaddnewgrievance;
		private Button btnrefresh;
		private StackLayout panListViewInner;
		private ListView listGrievances;
		private StackLayout panlistProgress;
		private Label lblprogressheader;
		private ListView listProgress;
		private StackLayout ForProgressBackground;
		private StackLayout ForProgress;
		private ActivityIndicator ToProgressBar;
		private Label lblLoad;

		public ListGrievanceDG() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			var resources = new ResourceDictionary();
			Color backgroundColor = Color.FromHex("#F7FDFF");
			Color labelColor = Color.FromHex("#4472C4");
			Color btnColorLogin = Color.FromHex("#C00000");
			Color btnColorRegister = Color.FromHex("#0070C0");
			Color mainHeaderColor = Color.FromHex("#00B0F0");
			Color redLight = Color.FromHex("#FF866D");
			resources.Add("backgroundColor", backgroundColor);
			resources.Add("labelColor", labelColor);
			resources.Add("textboxBGColor", Color.FromHex("#FFFFFF"));
			resources.Add("textboxColor", Color.FromHex("#074977"));
			resources.Add("btnColorLogin", btnColorLogin);
			resources.Add("btnColorRegister", btnColorRegister);
			resources.Add("colorWhite", Color.FromHex("#FFFFFF"));
			resources.Add("listBorderColor", Color.FromHex("#C9ECF7"));
			resources.Add("mainHeaderColor", mainHeaderColor);
			resources.Add("linkColor", Color.FromHex("#0070C0"));
			resources.Add("orangeLight", Color.FromHex("#F76D45"));
			resources.Add("orangePrimary", Color.FromHex("#FF5722"));
			resources.Add("orangeDark", Color.FromHex("#E64A19"));
			resources.Add("pinkLight", Color.FromHex("#EA3874"));
			resources.Add("pinkPrimary", Color.FromHex("#E91E63"));
			resources.Add("pinkDark", Color.FromHex("#9C0A3C"));
			resources.Add("asphaltLight", Color.FromHex("#6D8491"));
			resources.Add("asphaltPrimary", Color.FromHex("#5C7D90"));
			resources.Add("asphaltDark", Color.FromHex("#233743"));
			resources.Add("blueLight", Color.FromHex("#71E5FF"));
			resources.Add("bluePrimary", Color.FromHex("#4FCAE6"));
			resources.Add("blueDark", Color.FromHex("#258499"));
			resources.Add("indigoLight", Color.FromHex("#5362B6"));
			resources.Add("indigoPrimary", Color.FromHex("#3F51B5"));
			resources.Add("indigoDark", Color.FromHex("#172468"));
			resources.Add("tealLight", Color.FromHex("#7AD5C9"));
			resources.Add("tealPrimary", Color.FromHex("#6AB9AF"));
			resources.Add("tealDark", Color.FromHex("#457972"));
			resources.Add("purpleLight", Color.FromHex("#A38FCE"));
			resources.Add("purplePrimary", Color.FromHex("#9378CD"));
			resources.Add("purpleDark", Color.FromHex("#533D80"));
			resources.Add("greenLight", Color.FromHex("#9FE168"));
			resources.Add("greenPrimary", Color.FromHex("#91E04F"));
			resources.Add("greenDark", Color.FromHex("#579325"));
			resources.Add("redLight", redLight);
			resources.Add("redPrimary", Color.FromHex("#F56D50"));
			resources.Add("redDark", Color.FromHex("#A83D26"));
			resources.Add("yellowLight", Color.FromHex("#FFE45C"));
			resources.Add("yellowPrimary", Color.FromHex("#F5D740"));
			resources.Add("yellowDark", Color.FromHex("#D1B941"));
			resources.Add("grayUltraLight", Color.FromHex("#FFFFFF"));
			resources.Add("grayLight", Color.FromHex("#F2F2F2"));
			resources.Add("grayPrimary", Color.FromHex("#B9B9B9"));
			resources.Add("grayDark", Color.FromHex("#959595"));
			resources.Add("grayMedium", Color.FromHex("#B9B9B9"));

			double buttonMediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
			double labelMediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

			var backgroundStyle = new Style(typeof(Button));
			backgroundStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
			resources.Add("backgroundStyle", backgroundStyle);

			var gDetails = new Style(typeof(Button));
			gDetails.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Red });
			gDetails.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
			gDetails.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMediumSize });
			gDetails.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = btnColorLogin });
			resources.Add("gDetails", gDetails);

			var btnLoginStyle = new Style(typeof(Button));
			btnLoginStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			btnLoginStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
			btnLoginStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMediumSize });
			btnLoginStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = btnColorLogin });
			resources.Add("btnLoginStyle", btnLoginStyle);

			var buttonStyle = new Style(typeof(Button));
			buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
			buttonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMediumSize });
			buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = btnColorRegister });
			resources.Add("buttonStyle", buttonStyle);

			var linkStyle = new Style(typeof(Button));
			linkStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = redLight });
			linkStyle.Setters.Add(new Setter { Property = Button.BorderRadiusProperty, Value = 4 });
			linkStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
			linkStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = buttonMediumSize });
			linkStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
			resources.Add("linkStyle", linkStyle);

			var labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = labelColor });
			labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnPlatform<double> { iOS = 20d, Android = 25d } });
			labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
			resources.Add("labelStyle", labelStyle);

			var header = new Style(typeof(Label)) { BasedOn = labelStyle };
			header.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
			header.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = mainHeaderColor });
			resources.Add("header", header);

			var listviewlabel = new Style(typeof(Label)) { BasedOn = labelStyle };
			listviewlabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "SegoeUI" });
			listviewlabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = labelMediumSize });
			resources.Add("listviewlabel", listviewlabel);

			Resources = resources;

			btnaddnewgrievance = new Button {
				Style = buttonStyle,
				Text = "Add New",
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			btnaddnewgrievance.Clicked += OnShowAddNewGrievance;

			btnrefresh = new Button {
				Style = buttonStyle,
				Text = "Refresh",
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			btnrefresh.Clicked += OnListRefresh;

			panListViewInner11 = new StackLayout {
				Padding = new Thickness(2),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { btnaddnewgrievance, btnrefresh }
			};

			var lblListHeader = new Label {
				Text = "List of Grievances",
				Style = header,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 20d
			};

			listGrievances = new ListView { HasUnevenRows = true };
			listGrievances.ItemTapped += OnListItemClicked;

			panListViewInner = new StackLayout {
				Padding = new Thickness(2),
				Children = { lblListHeader, listGrievances }
			};

			panList = new StackLayout {
				Padding = new Thickness(2),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { panListViewInner11, panListViewInner }
			};

			lblprogressheader = new Label {
				Text = "Grievance Progress",
				Style = header,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 20d
			};

			listProgress = new ListView {
				HasUnevenRows = true,
				BackgroundColor = backgroundColor
			};

			panlistProgress = new StackLayout {
				Padding = new Thickness(2),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { lblprogressheader, listProgress }
			};

			stackMain = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Style = backgroundStyle,
				Children = { panList, panlistProgress }
			};
			AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0d, 0d, 1d, 1d));

			ForProgressBackground = new StackLayout {
				BackgroundColor = Color.Black,
				Opacity = 0.3,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			AbsoluteLayout.SetLayoutFlags(ForProgressBackground, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(ForProgressBackground, new Rectangle(0d, 0d, 1d, 1d));

			ToProgressBar = new ActivityIndicator {
				Color = Color.FromHex("#00B8F8"),
				HeightRequest = 50d,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(40d, 0d, 10d, 0d)
			};

			lblLoad = new Label {
				Text = "Loading...",
				TextColor = Color.Black,
				FontSize = labelMediumSize,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(10d, 0d, 40d, 0d)
			};

			var loadingFrame = new Frame {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				CornerRadius = 10f,
				Content = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(10d),
					Children = { ToProgressBar, lblLoad }
				}
			};
			AbsoluteLayout.SetLayoutFlags(loadingFrame, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(loadingFrame, new Rectangle(0d, 0d, 1d, 1d));

			ForProgress = new StackLayout {
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { loadingFrame }
			};
			AbsoluteLayout.SetLayoutFlags(ForProgress, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(ForProgress, new Rectangle(0d, 0d, 1d, 1d));

			Content = new AbsoluteLayout {
				Children = { stackMain, ForProgressBackground, ForProgress }
			};

			var nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("stackMain", stackMain);
			nameScope.RegisterName("panList", panList);
			nameScope.RegisterName("panListViewInner11", panListViewInner11);
			nameScope.RegisterName("btnaddnewgrievance", btnaddnewgrievance);
			nameScope.RegisterName("btnrefresh", btnrefresh);
			nameScope.RegisterName("panListViewInner", panListViewInner);
			nameScope.RegisterName("listGrievances", listGrievances);
			nameScope.RegisterName("panlistProgress", panlistProgress);
			nameScope.RegisterName("lblprogressheader", lblprogressheader);
			nameScope.RegisterName("listProgress", listProgress);
			nameScope.RegisterName("ForProgressBackground", ForProgressBackground);
			nameScope.RegisterName("ForProgress", ForProgress);
			nameScope.RegisterName("ToProgressBar", ToProgressBar);
			nameScope.RegisterName("lblLoad", lblLoad);
		}

		/// <summary>
		/// Each time the page appears, the list is reloaded from the server. The filter uses the
		/// last stored ProgramConfigurations row and the last stored User row, so both tables must
		/// hold at least one row.
		/// </summary>
		protected override void OnAppearing() {
			DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
			ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
			DataTable<User> dbuser = new DataTable<User>();
			User userLocation = dbuser.GetData().LastOrDefault();
			var data = new {

				programId = programConfigurationsInfo.ProgramId,
				stateId = programConfigurationsInfo.StateId,
				blockId = programConfigurationsInfo.BlockId,
				districtId = programConfigurationsInfo.DistrictId,
				loginUserId = userLocation.UserName,
				titleId = userLocation.RoleId,
				levelId = userLocation.LevelId,
				gpId = programConfigurationsInfo.GpId,
				villageId = programConfigurationsInfo.VillageId,
				correctiveEditEndPoint = 0,
				proposedActionPlanEndPoint = 0,
				dateRangeFrom = "",
				dateRangeTo = "",

			};
			loadGrievanceList(data);
		}
		public HttpResult cont;
		List<GrievanceProgress> grivanceProgressList = new List<GrievanceProgress>();
		List<SendgrievanceUpdate> sendGrievanceUpdate = new List<SendgrievanceUpdate>();
		/// <summary>
		/// Posts the filter to the list endpoint and binds the result. On success it also rebuilds
		/// sendGrievanceUpdate, one entry per grievance. ErrorMessageType "1" offers a re-login;
		/// any other failure only shows an alert.
		/// </summary>
		async private void loadGrievanceList(object data) {
			var dialog = DependencyService.Get<IFormDialong>();
			dialog.onFormShow(this);
			try {
				cont = await Settings.PostGrievanceByProgram(data, Settings.GetGrievanceListeByProgram);
				if (cont.IsSuccess == true) {
					// Cleared only after a successful response, so a failed call leaves the
					// previous entries in place.
					sendGrievanceUpdate.Clear();
					string response = cont.Response;
					GenericApiModels objVp = new GenericApiModels();
					objVp = JsonConvert.DeserializeObject<GenericApiModels>(response);
					if (objVp.resultFlag == true) {
						listGrievances.ItemsSource = objVp.GetGrievanceListData;


						// objVp.level is upper-cased and put into the header; for example, "block"
						// gives "View (BLOCKs) Progress".
						lblprogressheader.Text = "View (" + objVp.level.ToUpper() + "s) Progress";
						foreach(GetGrievanceListData obj in objVp.GetGrievanceListData)
                        {
							SendgrievanceUpdate gallery = new SendgrievanceUpdate();
							gallery.GmReportComId = obj.cgId;
							gallery.reasonText = obj.reasonText;
							gallery.verified = obj.rectified;
							gallery.StatusId = obj.statusId == 0 ? 0 : obj.statusId;
							gallery.statusText = obj.statusText;
							sendGrievanceUpdate.Add(gallery);
						}
					}
					else {

						DisplayAlert("Info", objVp.resultDescription, "OK");
					}
				}
				else if (cont.ErrorMessageType == "1") {

					var action = await this.DisplayAlert("Info", "Please Re-login", "Yes", "No");
					if (action == true) {
						Settings.userLogout();
						// The dialog is hidden before the modal is popped, so it does not stay
						// over the page below. On this path it is hidden again after the try
						// block.
						dialog.onFormHide(this);
						await Navigation.PopModalAsync();
					}
				}
				else {
					this.DisplayAlert("Info", "Try Again", "OK");
				}
			}
			catch (Exception ex) {

				this.DisplayAlert("Error", ex.Message, "OK");
				Console.WriteLine(ex.Message);
			}
			dialog.onFormHide(this);
		}

		#region list events

		public void OnListItemClicked(object sender, ItemTappedEventArgs e) {

			// The page is disabled while the panels switch, so a second tap cannot start another
			// switch halfway through. It is enabled again at the end of this method.
			stackMain.IsEnabled = false;
			((ListView)sender).SelectedItem = null;
			var item = e.Item as GetGrievanceListData;

			// panList visibility decides the direction: while the list is shown, a tap opens the
			// progress panel for the tapped grievance; otherwise the tap slides the progress panel
			// back out and shows the list again.
			if (panList.IsVisible == true)//list to detail   
            {

				grivanceProgressList.Clear();

				// Rebuilds grivanceProgressList from every loaded grievance, not only the tapped
				// one. The Clear above keeps repeated taps from stacking copies of the same rows.
				foreach (GetGrievanceListData obj in listGrievances.ItemsSource) {
					GrievanceProgress gallery = new GrievanceProgress();
					gallery.cgId = obj.cgId;
					gallery.districtLevelEditEndPoint = obj.districtLevelEditEndPoint;
					gallery.districtLevelProposedActionPlanEndPoint = obj.districtLevelProposedActionPlanEndPoint;
					gallery.reasonText = obj.reasonText;
					gallery.rectified = obj.rectified;
					gallery.statusId = obj.statusId;
					gallery.statusText = obj.statusText;
					grivanceProgressList.Add(gallery);
				}
				

				listProgress.ItemsSource = grivanceProgressList;
				// Counts rows that share the tapped grievance's cgId and have rectified equal to
				// 3. Any such row makes the resubmission area visible; with none it stays hidden.
				int i= grivanceProgressList.Where(x => x.cgId == item.cgId && x.rectified ==3).Count();
				resubmition.IsVisible = false;
				if (i > 0)
				{
					resubmition.IsVisible = true;
				}

				List<GrievanceProgress> grivanceProgressListnew = new List<GrievanceProgress>();
				// Only rows with the tapped cgId and rectified equal to 3 are copied into the new
				// list. When none match, the LastOrDefault calls below yield null, so the three
				// labels get null text.
				var filterList = grivanceProgressList.Where(x => x.cgId == item.cgId && x.rectified == 3);
				foreach (var obj in filterList)
				{
					GrievanceProgress gallerynew1 = new GrievanceProgress();
					gallerynew1.cgId = obj.cgId;
					gallerynew1.districtLevelEditEndPoint = obj.districtLevelEditEndPoint;
					gallerynew1.districtLevelProposedActionPlanEndPoint = obj.districtLevelProposedActionPlanEndPoint;
					gallerynew1.reasonText = obj.reasonText;
					gallerynew1.rectified = obj.rectified;
					gallerynew1.statusId = obj.statusId;
					gallerynew1.statusText = obj.statusText;
					grivanceProgressListnew.Add(gallerynew1);
				}
				reasonLabel.Text = grivanceProgressListnew.LastOrDefault()?.reasonText;
				Editby.Text = grivanceProgressListnew.LastOrDefault()?.districtLevelEditEndPoint.ToString();
				proposedby.Text = grivanceProgressListnew.LastOrDefault()?.districtLevelProposedActionPlanEndPoint.ToString();
				InstruReptList.ItemsSource = grivanceProgressListnew;


				panList.IsVisible = false;
				panlistProgress.IsVisible = true;

				// Starts the progress panel 340 units to the right, then animates it to 0 over 500
				// ms. The hide path animates back to 340 over the same time.
				panlistProgress.TranslationX = 340;
				panlistProgress.TranslateTo(0, 0, 500, Easing.Linear);
				panlistProgress.IsEnabled = true;


			}
			else//detail to List
            {

				panlistProgress.TranslateTo(340, 0, 500, Easing.Linear);
				panlistProgress.IsEnabled = false;

				panList.IsVisible = true;

			}

			stackMain.IsEnabled = true;
		}

		public void OnListRefresh(object sender, EventArgs e) {
			DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
			ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
			DataTable<User> dbuser = new DataTable<User>();
			User userLocation = dbuser.GetData().LastOrDefault();
			var data = new {

				programId = programConfigurationsInfo.ProgramId,
				stateId = programConfigurationsInfo.StateId,
				blockId = programConfigurationsInfo.BlockId,
				districtId = programConfigurationsInfo.DistrictId,
				loginUserId = userLocation.UserName,
				titleId = userLocation.RoleId,
				levelId = userLocation.LevelId,
				gpId = programConfigurationsInfo.GpId,
				villageId = programConfigurationsInfo.VillageId,
				correctiveEditEndPoint = 0,
				proposedActionPlanEndPoint = 0,
				dateRangeFrom = "",
				dateRangeTo = "",
			};

			loadGrievanceList(data);
		}
		#endregion list events

		#region progress

		private void BtnCancel_Clicked(object sender, EventArgs e) {
		}

		#endregion progress
		/// <summary>
		/// Builds one progress entry from the form. The entry is added to the local list and shown
		/// at once, then wrapped in an Nsfgrievancelog and posted through UpdateProgress.
		/// </summary>
		private void OnShowAddNewGrievance(object sender, EventArgs e) {

			GrievanceProgress objProgress = new GrievanceProgress();

			// With no grievance selected in the list, cgId 0 is sent.
			objProgress.cgId = listGrievances.SelectedItem == null ? 0 : ((GetGrievanceListData)(listGrievances.SelectedItem)).cgId;
			objProgress.reasonText = txtReason.Text == null ? "" : txtReason.Text;
			objProgress.statusId = (txtReason.Text ?? "").Length == 0 ? Convert.ToInt32(ViewStatus.SelectedValue.ToString()) : Convert.ToInt32(ViewStatus.SelectedValue.ToString());
			objProgress.statusText = "";
			objProgress.districtLevelEditEndPoint = 0;
			objProgress.districtLevelProposedActionPlanEndPoint = 0;
			objProgress.reasonText = txtReason.Text == null ? "" : txtReason.Text;
			objProgress.rectified = checkRectify.IsChecked ==  true ? 1 : 0;
			objProgress.statusText = ViewStatus.SelectedItem == null ? "" : ((statusGrievances)(ViewStatus.SelectedItem)).statusText;
			
			grivanceProgressList.Add(objProgress);
			List<GrievanceProgress> grivanceProgressListnew = new List<GrievanceProgress>();
			if (objProgress.rectified == 3)
            {

				foreach (var obj in grivanceProgressList)
				{
					GrievanceProgress gallerynew1 = new GrievanceProgress();
					gallerynew1.cgId = obj.cgId;
					gallerynew1.districtLevelEditEndPoint = obj.districtLevelEditEndPoint;
					gallerynew1.districtLevelProposedActionPlanEndPoint = obj.districtLevelProposedActionPlanEndPoint;
					gallerynew1.reasonText = obj.reasonText;
					gallerynew1.rectified = obj.rectified;
					gallerynew1.statusId = obj.statusId;
					gallerynew1.statusText = obj.statusText;
					grivanceProgressListnew.Add(gallerynew1);
				}
			}
			
			listProgress.ItemsSource = grivanceProgressList;


			reasonLabel.Text = grivanceProgressListnew.LastOrDefault()?.reasonText;
			Editby.Text = grivanceProgressListnew.LastOrDefault()?.districtLevelEditEndPoint.ToString();
			proposedby.Text = grivanceProgressListnew.LastOrDefault()?.districtLevelProposedActionPlanEndPoint.ToString();
			InstruReptList.ItemsSource = grivanceProgressListnew;
			DateTime date = DateTime.Now;
			// The reason box is cleared only after its text has been copied into objProgress.
			txtReason.Text = "";
			var status = ViewStatus.SelectedItem == null ? "" : ((statusGrievances)(ViewStatus.SelectedItem)).statusText;
			DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
			ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
			DataTable<User> dbuser = new DataTable<User>();
			User userLocation = dbuser.GetData().LastOrDefault();

			// The grievance's cgId is sent as gmReportCommitteeSpotVisitId.
			// gmReportWatchCommitteSpotVisitId is left null for this new progress row.
			int gmReportCommitteeSpotVisitId = 0;
			gmReportCommitteeSpotVisitId = objProgress.cgId;

			List<gmReportWatchCommitteSpotVisitProgresses> gmReportWatchCommitteSpotVisitProgresses = new List<gmReportWatchCommitteSpotVisitProgresses>();
			gmReportWatchCommitteSpotVisitProgresses gallery = new gmReportWatchCommitteSpotVisitProgresses();
			gallery.gmReportWatchCommitteSpotVisitId = null;
			gallery.gmReportCommitteeSpotVisitId = gmReportCommitteeSpotVisitId;
			gallery.reasonText = objProgress.reasonText;
			gallery.concerned = objProgress.level;
			gallery.statusText = status;
			// The date parts are not zero-padded; for example, 5 March 2024 becomes "2024-3-5".
			gallery.date = date.Year.ToString() + "-" + date.Month.ToString() + "-" + date.Day.ToString();
			gmReportWatchCommitteSpotVisitProgresses.Add(gallery);

			gmReportSupervisionWatchDg3Grievance argSWDG3 = new gmReportSupervisionWatchDg3Grievance();
			argSWDG3.gmReportWatchCommitteSpotVisitProgresses = gmReportWatchCommitteSpotVisitProgresses;
			List<gmReportSupervisionWatchDg3Grievance> grievanceSW = new List<gmReportSupervisionWatchDg3Grievance>();
			grievanceSW.Add(argSWDG3);
			Nsfgrievancelog nsfgrievanceLog = new Nsfgrievancelog();
			nsfgrievanceLog.programId = programConfigurationsInfo.ProgramId;
			nsfgrievanceLog.titleId = userLocation.RoleId;
			nsfgrievanceLog.stateId = programConfigurationsInfo.StateId;
			nsfgrievanceLog.districtId = programConfigurationsInfo.DistrictId;
			nsfgrievanceLog.blockId = programConfigurationsInfo.BlockId;
			nsfgrievanceLog.gpId = programConfigurationsInfo.GpId;
			nsfgrievanceLog.villageId = programConfigurationsInfo.VillageId;
			nsfgrievanceLog.loginUserId = userLocation.UserName;
			nsfgrievanceLog.grievance = grievanceSW;
			nsfgrievanceLog.cropSeasonId = programConfigurationsInfo.CropSeasonId;

			UpdateProgress(nsfgrievanceLog);
		}
		#region update Progress

		public HttpResult contDetails;
		/// <summary>
		/// Posts the progress log. On success the grievance list is reloaded. ErrorMessageType "1"
		/// forces a logout and closes the page; "2" reports that the record is kept on the device
		/// for a later sync and reloads the list if the user picks Yes.
		/// </summary>
		async public void UpdateProgress(Nsfgrievancelog nsfgrievancelog) {
			var dialog = DependencyService.Get<IFormDialong>();
			dialog.onFormShow(this);
			try {
				contDetails = await Settings.PostGrievanceByProgram(nsfgrievancelog, Settings.GrievanceByProgram);
				if (contDetails.IsSuccess == true) {

					DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
					ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
					DataTable<User> dbuser = new DataTable<User>();
					User userLocation = dbuser.GetData().LastOrDefault();
					var data = new {

						programId = programConfigurationsInfo.ProgramId,
						stateId = programConfigurationsInfo.StateId,
						blockId = programConfigurationsInfo.BlockId,
						districtId = programConfigurationsInfo.DistrictId,
						loginUserId = userLocation.UserName,
						titleId = userLocation.RoleId,
						levelId = userLocation.LevelId,
						gpId = programConfigurationsInfo.GpId,
						villageId = programConfigurationsInfo.VillageId,
						correctiveEditEndPoint = 0,
						proposedActionPlanEndPoint = 0,
						dateRangeFrom = "",
						dateRangeTo = "",

					};
					loadGrievanceList(data);

				}
				else if (contDetails.ErrorMessageType == "1") {
					// Unlike the list load, this path logs the user out without asking.
					await DisplayAlert("Info", "Please Re-login", "OK");
					Settings.userLogout();
					dialog.onFormHide(this);
					await Navigation.PopModalAsync();
				}
				else if (contDetails.ErrorMessageType == "2") {
					var action = await this.DisplayAlert("Info", "Record Saved in Local Storage and will be sync when connection is establish", "Yes", "No");
					if (action == true) {

						DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
						ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
						DataTable<User> dbuser = new DataTable<User>();
						User userLocation = dbuser.GetData().LastOrDefault();
						var data = new {

							programId = programConfigurationsInfo.ProgramId,
							stateId = programConfigurationsInfo.StateId,
							blockId = programConfigurationsInfo.BlockId,
							districtId = programConfigurationsInfo.DistrictId,
							loginUserId = userLocation.UserName,
							titleId = userLocation.RoleId,
							levelId = userLocation.LevelId,
							gpId = programConfigurationsInfo.GpId,
							villageId = programConfigurationsInfo.VillageId,
							correctiveEditEndPoint = 0,
							proposedActionPlanEndPoint = 0,
							dateRangeFrom = "",
							dateRangeTo = "",

						};
						loadGrievanceList(data);
					}
				}

				else {
					await DisplayAlert("Error", "Try Again ", "Ok");
				}
			}
			catch (Exception e) {
				await DisplayAlert("Exceptional Error : ", e.StackTrace.ToString(), "Ok");
			}
			dialog.onFormHide(this);

		}
		#endregion update Progress
		/// <summary>
		/// Fills the resubmit form from the tapped row: the old status text goes into a label, and
		/// statusId is used directly as the picker index. Any exception is swallowed, so a null
		/// item or an out-of-range index leaves the form as it was.
		/// </summary>
		public void ResubmitMethod(object sender, ItemTappedEventArgs e)
        {
			try
			{
				var item = e.Item as GetGrievanceListData;
				Reason.Text = item.reasonText;
				lbstatuse.Text = item.statusText;	//Old Status :
				ResubmitstatusId.SelectedIndex = Convert.ToInt32(item.statusId);// New Status :
				Resubmit.IsVisible = true;
				panlistProgress.IsVisible = false;
			}catch(Exception ex)
            {

            }
				
        }

		public HttpResult cont1;
		/// <summary>
		/// Sends the resubmission as a JSON body. statusId is the picker's SelectedIndex, not a
		/// looked-up status id. With no grievance selected in the list, cgId 0 is sent.
		/// </summary>
		async private void Resubmit_Clicked(object sender, EventArgs e)
		{
			DataTable<ProgramConfigurations> dbProgramConfigurations = new DataTable<ProgramConfigurations>();
			ProgramConfigurations programConfigurationsInfo = dbProgramConfigurations.GetData().LastOrDefault();
			DataTable<User> dbuser = new DataTable<User>();
			User userLocation = dbuser.GetData().LastOrDefault();

			var obj = new
			{
				programId = programConfigurationsInfo.ProgramId,
				titleId = userLocation.RoleId,
				stateId = programConfigurationsInfo.StateId,
				districtId = programConfigurationsInfo.DistrictId,
				blockId = programConfigurationsInfo.BlockId,
				gpId = programConfigurationsInfo.GpId,
				villageId = programConfigurationsInfo.VillageId,
				loginUserId = userLocation.UserName,
				cgId = listGrievances.SelectedItem == null ? 0 : ((GetGrievanceListData)(listGrievances.SelectedItem)).cgId,
				statusId= ResubmitstatusId.SelectedIndex,
				reasonText = Reason.Text
				
			};
			try
			{
				var content = new StringContent(JsonConvert.SerializeObject(obj));
				content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

				 cont1 = await Settings.PostCorrectiveMeasureRequest(Settings.CropGrievanceResubmit, content);
				if (cont1.IsSuccess == true)
				{
					// On success the server's ErrorMessage field is shown as the info text.
					await DisplayAlert("Info", cont1.ErrorMessage, "OK");
					Resubmit.IsVisible = false;
					// Hides the resubmit form, returns to the progress panel, and reloads the
					// list.
					panList.IsVisible = false;
					panlistProgress.IsVisible = true;
					DataTable<ProgramConfigurations> dbProgramConfigurations1 = new DataTable<ProgramConfigurations>();
					ProgramConfigurations programConfigurationsInfo1 = dbProgramConfigurations1.GetData().LastOrDefault();
					DataTable<User> dbuser1 = new DataTable<User>();
					User userLocation1 = dbuser1.GetData().LastOrDefault();
					var data = new
					{

						programId = programConfigurationsInfo1.ProgramId,
						stateId = programConfigurationsInfo1.StateId,
						blockId = programConfigurationsInfo1.BlockId,
						districtId = programConfigurationsInfo1.DistrictId,
						loginUserId = userLocation1.UserName,
						titleId = userLocation1.RoleId,
						levelId = userLocation.LevelId,
						gpId = programConfigurationsInfo1.GpId,
						villageId = programConfigurationsInfo1.VillageId,
						correctiveEditEndPoint = 0,
						proposedActionPlanEndPoint = 0,
						dateRangeFrom = "",
						dateRangeTo = "",

					};
					loadGrievanceList(data);

				}

				else if (cont1.ErrorMessageType == "1")
				{

					var action = await this.DisplayAlert("Info", "Please Re-login", "Yes", "No");
					if (action == true)
					{
						// Here the user is logged out only if they agree, and the page stays open.
						Settings.userLogout();
					}
				}
				else
				{
					await DisplayAlert("Info", cont1.ErrorMessage, "OK");

				}
			}


			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);

				 await this.DisplayAlert("Info", ex.Message, "OK");
			}

		}
	}

}

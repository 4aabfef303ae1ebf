/*
 * Builds the grievance list page in code: shared colors and styles, a button row, grievance and
 * progress lists, and a hidden loading overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using LormeLin.Modules.GRIEVANCEDG;

namespace LormeLin.Modules.GRIEVANCEDG {
	public partial class ListGrievanceDG : ContentPage {

		/// <summary>
		/// Later AbsoluteLayout children draw on top, so the dimmed backdrop and loading frame
		/// cover stackMain once made visible; proportional bounds 0,0,1,1 make each fill the page.
		/// </summary>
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
			listGrievances.ItemTemplate = new DataTemplate(new GrievanceItemTemplate().LoadDataTemplate);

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
			listProgress.ItemTemplate = new DataTemplate(LoadProgressItemTemplate);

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

			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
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
		public HttpResult cont;
		List<GrievanceProgress> grievanceProgressList = new List<GrievanceProgress>();
		List<SendgrievanceUpdate> sendGrievanceUpdate = new List<SendgrievanceUpdate>();
		#region list events
		#endregion list events

		#region progress

		private void BtnCancel_Clicked(object sender, EventArgs e) {
		}
		#endregion progress
		#region update Progress

		public HttpResult contDetails;
		#endregion update Progress

		public HttpResult cont1;
	}

}

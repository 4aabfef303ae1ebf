/*
 * Builds the menu side of a dashboard page. The constructor loads the XAML, attaches a view model
 * that holds the menu entries, and exposes the XAML list control through a public field for code
 * outside this class. The view model builds one of two fixed menus, chosen once by the value of
 * App.usertype when the page is constructed. Each entry carries an Id, a display title and a
 * colour given as a colour-name string.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace LormeLin.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardMaster : ContentPage
	{
		/// <summary>
		/// Holds the same instance as the XAML-named MenuItemsListView. It stays null until the
		/// constructor has run.
		/// </summary>
		public ListView ListView;

		public DashboardMaster()
		{
			InitializeComponent();

            // App.usertype is read here, when the view model is built. A later change to
            // App.usertype leaves this page's menu as it was until a new page is created.
            BindingContext = new DashboardMasterViewModel();
			ListView = MenuItemsListView;
		}

		/// <summary>
		/// Private nested view model whose only data is the menu list, fixed when it is
		/// constructed.
		/// </summary>
		class DashboardMasterViewModel : INotifyPropertyChanged
		{
            /// <summary>
            /// The setter raises no PropertyChanged, so replacing the whole collection would not
            /// notify the view. Adding or removing items in the existing ObservableCollection does
            /// raise collection-change events.
            /// </summary>
            public ObservableCollection<DashboardMenuItem> MenuItems { get; set; }
			
			public DashboardMasterViewModel()
			{
                // Only usertype 3 takes this branch; every other value, including 0, takes the
                // else branch. Both lists hold 22 entries in the same order. They differ only at
                // the seventh position: here it is Id 8 "AR-CADRE OFFICER", in the other list Id 4
                // "RECORD BRANCH".
                if(App.usertype == 3)
                {
                    // Display order does not follow Id order. For example, the first entry has Id
                    // 6 and the third has Id 0, so an entry's position in the list is not its Id.
                    // Two entries use other colours than Navy: "DG GRIEVANCE" is Crimson and
                    // "IMPORTANT LINKS" is LimeGreen.
                    MenuItems = new ObservableCollection<DashboardMenuItem>(new[]
                    {                    
                        new DashboardMenuItem { Id = 6, Title = "INFO/NOTICE DISSEMINATOR",Colour = "Navy" },
                        new DashboardMenuItem { Id = 19, Title = "INFO/NOTICE DISS. (OTHERS)",Colour = "Navy" },
                        new DashboardMenuItem { Id = 0, Title = "ARGIS",Colour="Navy" },
                        new DashboardMenuItem { Id = 1, Title = "SYVOLIN" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 2, Title = "CPBO" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 3, Title = "UPAO" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 8, Title = "AR-CADRE OFFICER" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 5, Title = "NORMAL GRIEVANCE",Colour="Navy" },
                        new DashboardMenuItem { Id = 20, Title = "VIGILANCE GRIEVANCE",Colour = "Navy" },
                        new DashboardMenuItem { Id = 7, Title = "DG GRIEVANCE",Colour = "Crimson" },
                        new DashboardMenuItem { Id = 18, Title = "USER MANUAL",Colour = "Navy" },
                        new DashboardMenuItem { Id = 22, Title = "FAQs" ,Colour="Navy" } ,
                        new DashboardMenuItem { Id = 21, Title = "SHARE APP LINK",Colour="Navy" },
                        new DashboardMenuItem { Id = 9, Title = "CHANGE PASSWORD",Colour="Navy" },
                        new DashboardMenuItem { Id = 10, Title = "LOGOUT",Colour="Navy" },                        
                        new DashboardMenuItem { Id = 11, Title = "IMPORTANT LINKS",Colour="LimeGreen" },
                        new DashboardMenuItem { Id = 12, Title = "AR-WEBSITE",Colour="Navy" },
                    new DashboardMenuItem { Id = 13, Title = "AR-TWITTER",Colour="Navy" },
                    new DashboardMenuItem { Id = 14, Title = "AR-FACEBOOK",Colour="Navy" },
                        new DashboardMenuItem { Id = 15, Title = "ARPS" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 16, Title = "BHAVISHYA PORTAL" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 17, Title = "NPS" ,Colour="Navy" },
                    });
                }
                else
                {
                    // Menu for every usertype other than 3. It offers "RECORD BRANCH" (Id 4) where
                    // the type-3 menu offers "AR-CADRE OFFICER" (Id 8).
                    MenuItems = new ObservableCollection<DashboardMenuItem>(new[]
                    {
                        new DashboardMenuItem { Id = 6, Title = "INFO/NOTICE DISSEMINATOR",Colour = "Navy" },
                        new DashboardMenuItem { Id = 19, Title = "INFO/NOTICE DISS. (OTHERS)",Colour = "Navy" },
                        new DashboardMenuItem { Id = 0, Title = "ARGIS" ,Colour="Navy" },
                        new DashboardMenuItem { Id = 1, Title = "SYVOLIN",Colour="Navy" },
                        new DashboardMenuItem { Id = 2, Title = "CPBO",Colour="Navy" },
                        new DashboardMenuItem { Id = 3, Title = "UPAO",Colour="Navy" },
                        new DashboardMenuItem { Id = 4, Title = "RECORD BRANCH",Colour="Navy" },
                        new DashboardMenuItem { Id = 5, Title = "NORMAL GRIEVANCE" ,Colour="Navy" },                        
                        new DashboardMenuItem { Id = 20, Title = "VIGILANCE GRIEVANCE",Colour = "Navy" },
                        new DashboardMenuItem { Id = 7, Title = "DG GRIEVANCE",Colour = "Crimson" },
                        new DashboardMenuItem { Id = 18, Title = "USER MANUAL",Colour="Navy" },
                         new DashboardMenuItem { Id = 22, Title = "FAQs" ,Colour="Navy"},
                        new DashboardMenuItem { Id = 21, Title = "SHARE APP LINK",Colour="Navy" },
                        new DashboardMenuItem { Id = 9, Title = "CHANGE PASSWORD" ,Colour="Navy"},
                        new DashboardMenuItem { Id = 10, Title = "LOGOUT" ,Colour="Navy"},                        
                        new DashboardMenuItem { Id = 11, Title = "IMPORTANT LINKS" ,Colour="LimeGreen"},
                        new DashboardMenuItem { Id = 12, Title = "AR-WEBSITE",Colour="Navy" },
                    new DashboardMenuItem { Id = 13, Title = "AR-TWITTER",Colour="Navy" },
                    new DashboardMenuItem { Id = 14, Title = "AR-FACEBOOK",Colour="Navy" },
                        new DashboardMenuItem { Id = 15, Title = "ARPS" ,Colour="Navy"},
                        new DashboardMenuItem { Id = 16, Title = "BHAVISHYA PORTAL",Colour="Navy" },
                        new DashboardMenuItem { Id = 17, Title = "NPS",Colour="Navy" },
                    });
                }
				
			}

			#region INotifyPropertyChanged Implementation
			public event PropertyChangedEventHandler PropertyChanged;
			/// <summary>
			/// CallerMemberName fills propertyName with the calling member's name when no argument
			/// is passed, so a property setter can call OnPropertyChanged() bare.
			/// </summary>
			void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
			{
				// With no subscribers the event field is null, so the method returns without
				// raising anything.
				if (PropertyChanged == null)
					return;

				// Passes this view model as the sender, together with the property name.
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
			#endregion
		}
	}
}

/*
 * Builds the main page's menu panel and its view model. The constructor sizes the watermark from
 * the screen width and creates a view model, which the ViewModel setter also installs as the
 * binding context. The view model resolves session data from the TinyIoC container and fills the
 * menu with the modules a ModuleVisibilityHandler returns as visible. It derives the department
 * name, a many-departments flag and the menu image from session state. Setup changes rebuild the
 * whole menu, while department changes only recompute the derived values.
 */
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using MelreVio.App.Content.ViewModels;
using System.Collections.ObjectModel;

namespace LoyaltyApp.Content.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMaster : ContentPage
    {
        public ListView ListView;

        MainPageMasterViewModel _ViewModel;
        public MainPageMasterViewModel ViewModel
        {
            get { return _ViewModel; }
            set
            {
                // Assigning a model also rebinds the page, so XAML bindings follow the new
                // instance.
                BindingContext = _ViewModel = value;
            }
        }
        
        public MainPageMaster()
        {
            InitializeComponent();
            ViewModel = new MainPageMasterViewModel();
            ListView = MenuItemsListView;

            WatermarkImage.WidthRequest = App.ScreenWidth / 2.5;
            // Height keeps a fixed ratio to width: a screen width of 400 gives 160 wide and about
            // 204.2 high.
            WatermarkImage.HeightRequest = App.ScreenWidth / 2.5 * 1.2763157894736843;
        }

        public class MainPageMasterViewModel : ContentPageViewModelBase
        {
            protected ISessionData _SessionData;

            ObservableCollection<MainPageMenuItem> _MenuItems;
            string _DepartmentName;
            bool _HasManyDepartments;
            string _MenuImage;

            public MainPageMasterViewModel()
            {
                // Refresh must run first because it resolves _SessionData; the callback
                // assignments below dereference it.
                Refresh();
                // Plain assignment replaces any callback set earlier, so the most recently built
                // view model receives these events.
                _SessionData.Department.OnDepartmentChanged = () =>
                {
                    RefreshMenuData();
                };
                _SessionData.AppData.OnSetupChanged = () =>
                {
                    Refresh();
                };
            }

            public ObservableCollection<MainPageMenuItem> MenuItems
            {
                get { return _MenuItems; }
                set { SetField(ref _MenuItems, value); }
            }

            public string DepartmentName
            {
                get { return _DepartmentName; }
                set { SetField(ref _DepartmentName, value); }
            }

            public bool HasManyDepartments
            {
                get { return _HasManyDepartments; }
                set { SetField(ref _HasManyDepartments, value); }
            }

            public string Logo
            {
                get { return _SessionData.AppData.LoyaltyAppSetup.LogoUrl; }
            }

            public string MenuImage
            {
                get { return _MenuImage; }
                set { SetField(ref _MenuImage, value); }
            }

            /// <summary>
            /// Each read creates a new Command instance.
            /// </summary>
            public ICommand ChooseDepartmentCommand => new Command(OnChooseDepartment);

            public void Refresh()
            {
                // Session data is resolved again on every refresh rather than kept from
                // construction.
                _SessionData = TinyIoC.TinyIoCContainer.Current.Resolve<ISessionData>();
                var handler = new ModuleVisibilityHandler(_SessionData);

                MenuItems = new ObservableCollection<MainPageMenuItem>(handler.GetVisibleModules(_SessionData.AppData));

                RefreshMenuData();
            }

            public void RefreshMenuData()
            {
                DepartmentName = _SessionData.Department?.SelectedDepartment?.Name;
                // If Department is null, the lifted comparison null > 1 yields false.
                HasManyDepartments = _SessionData.Department?.Departments.Count > 1;

                // The setup image wins only when it is non-empty and the department-image flag is
                // off; otherwise the selected department's image is used, which may be null.
                if (!String.IsNullOrEmpty(_SessionData.AppData.LoyaltyAppSetup.MenuImageUrl)
                    && !_SessionData.AppData.UseDepartmentImageAsMenuImage)
                {
                    MenuImage = _SessionData.AppData.LoyaltyAppSetup.MenuImageUrl;
                }
                else
                {
                    MenuImage = _SessionData.Department?.SelectedDepartment?.ImageUrl;
                }

                // Anonymous users get exactly the first AllowAnonymous item selected; with no such
                // item, selection is left as it was.
                if (!_SessionData.Account.IsAuthenticated)
                {
                    var anonymousItem = MenuItems.FirstOrDefault(x => x.AllowAnonymous);
                    if (anonymousItem != null)
                    {
                        MenuItems.ForEach(x => x.IsSelected = false);
                        anonymousItem.IsSelected = true;
                    }
                }
            }

            public void ClearMenuSelection()
            {
                foreach (var item in MenuItems)
                {
                    item.IsSelected = false;
                }
            }

            public async void OnChooseDepartment()
            {
                // Does nothing with zero or one department.
                if (HasManyDepartments)
                {
                    await (Application.Current.MainPage as MainPage)?.OnChooseDepartment();
                }
            }

        }
    }
}

/*
 * Page that shows the commercial list. Its constructor resolves the session from the TinyIoC
 * container to build the view model, each appearance runs Initialize(false), and GoToItem lets
 * outside callers load the list and open one item by guid.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Commercial;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.Session;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Commercial {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CommercialItemContainerPage : LoyaltyTrackingContentPage, IPageNotification
  {
    CommercialItemContainerViewModel _ViewModel;
    public CommercialItemContainerViewModel ViewModel
    {
      get { return _ViewModel; }
      // Sets the binding context along with the field, so XAML bindings follow a replaced view
      // model.
      set { BindingContext = _ViewModel = value; }
    }
    public CommercialItemContainerPage()
    {            
      InitializeComponent();
      var session = TinyIoC.TinyIoCContainer.Current.Resolve<ISessionData>();
      ViewModel = new CommercialItemContainerViewModel(session);
    }
    protected override async void OnAppearing() {
      base.OnAppearing();
      await ViewModel.Initialize(false);
    }
    public async Task GoToItem(Guid guid) {

      // Must finish before GoToCommercial, which only searches Commercials and does nothing while
      // it is null.
      await ViewModel?.Initialize(true);
      await ViewModel?.GoToCommercial(guid);
    }

  }
}

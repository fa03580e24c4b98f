/*
 * Loads the commercials once through ICommercialService, wraps each non-null one in a
 * CommercialItemViewModel, and exposes the list and an empty-list warning flag for binding. Later
 * Initialize calls skip the service and re-initialize each existing item. GoToCommercial finds an
 * item by guid in that list and runs its open command.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Services.Commercial;
using LoyaltyApp.Infrastructure.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Localization;

namespace LoyaltyApp.Content.Commercial
{
  public class CommercialItemContainerViewModel : ContentPageViewModelBase
  {
    ISessionData _SessionData;
    List<CommercialItemViewModel> _Commercials;
    bool _IsWarningMessageVisible;

    public CommercialItemContainerViewModel(ISessionData sessionData)
    {
      _SessionData = sessionData;
    }
    public async Task Initialize(bool fetchNew) {
      // Whether the service is called depends on the list being null, not on fetchNew; fetchNew is
      // only passed on to GetCommercials.
      if (Commercials == null) {

        WorkStart(ResourceStrings.CommercialViewModel_LoadingOffers);

        await TinyIoC.TinyIoCContainer.Current.Resolve<ICommercialService>().GetCommercials(fetchNew, _SessionData.AppData.SolutionId, _SessionData.Account.CurrentUser.Guid.Value, (commercials) => {

          if (commercials != null)
          {
            Commercials = commercials
              .Where(c => c != null)
              .Select(c =>
              {
                return new CommercialItemViewModel() { LoyaltyAppCommercial = c };
              }).ToList();
          }

          // A null result leaves Commercials null and shows the warning, the same as an empty
          // list, and the next Initialize calls the service again.
          IsWarningMessageVisible = Commercials == null || !Commercials.Any();

        });

        WorkEnded();
      } else {
        Commercials.ForEach(c => {
          c.Initialize();
        });
      }
      
    }

    public List<CommercialItemViewModel> Commercials {
      get { return _Commercials; }
      set { SetField(ref _Commercials, value); }
    }

    public bool IsWarningMessageVisible {
      get { return _IsWarningMessageVisible; }
      set { SetField (ref _IsWarningMessageVisible, value);}
    }

    public string WarningMessage
    {
      get
      {
        return string.Format(ResourceStrings.General_NoItems_AtTheMoment, ResourceStrings.OffersAndDeals.ToLower());
      }
    }

    public async Task GoToCommercial(Guid commercialGuid) {
      // Finds nothing if the list is not loaded or no guid matches; the first match wins.
      var item = Commercials?.FirstOrDefault(x => x.LoyaltyAppCommercial.CommercialGuid == commercialGuid);
      if (item != null)
      {
        item.OpenCommand.Execute(null);
      }
    }
  }
}

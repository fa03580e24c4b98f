/*
 * Holds the punch card list for the container page and opens single cards on request. Initialize
 * loads the cards through the punch card service only while the list is still null, and wraps each
 * returned card in an item view model. On later calls, Initialize only re-initializes the existing
 * items. GoToPunchCard looks up an item in that list by guid and runs its open command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using LoyaltyApp.Infrastructure.Session;
using Xamarin.Forms;
using TinyIoC;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Localization;

namespace LoyaltyApp.Content.PunchCard
{
    public class PunchCardItemContainerViewModel : ContentPageViewModelBase
    {
        private ISessionData _SessionData;
        private List<PunchCardItemViewModel> _PunchCards;

        public PunchCardItemContainerViewModel(ISessionData sessionData)
        {
            this._SessionData = sessionData;
        }

        public async Task Initialize(bool fetchNew)
        {
            if (PunchCards == null)
            {
                WorkStart(ResourceStrings.PunchCardsViewModel_LoadingPunchCards);

                // fetchNew is passed straight to the service. The user guid is read with .Value,
                // so it must have a value. The callback assigns PunchCards. A null result leaves
                // the list null, so the next call tries loading again.
                await TinyIoCContainer.Current.Resolve<IPunchCardService>().GetPunchCards(fetchNew,
                    this._SessionData.AppData.SolutionId, this._SessionData.Account.CurrentUser.Guid.Value,
                    (punchCards) =>
                    {
                        if (punchCards != null)
                        {
                            PunchCards = punchCards.Select(p => new PunchCardItemViewModel()
                                {LoyaltyAppPunchCard = p}).ToList();
                        }
                    });

                this.WorkEnded();
            }
            else
            {
                // The cards are already loaded, so fetchNew is ignored and no service call is
                // made.
                PunchCards.ForEach(c => { c.Initialize(); });
            }
        }

        public List<PunchCardItemViewModel> PunchCards
        {
            get { return this._PunchCards; }
            set { SetField(ref _PunchCards, value); }
        }

        public async Task GoToPunchCard(Guid punchCardGuid)
        {
            // When no cards are loaded or no card has this guid, nothing is opened.
            var punch = this.PunchCards?.FirstOrDefault(x => x.LoyaltyAppPunchCard.PunchCardGuid == punchCardGuid);
            if (punch != null)
            {
                punch.OpenCommand.Execute(null);
            }
        }
    }
}

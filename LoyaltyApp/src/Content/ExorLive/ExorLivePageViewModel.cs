/*
 * Turns the session's ExorLive access token into a sign-in link for the web page. Initialize shows
 * a loading state only when no token is held yet, then awaits the token. On failure it shows the
 * server message in an error toast and ends the busy state. On success it sets WebLink, which the
 * page binds to; the page's navigation handler ends the busy state once the link has loaded.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Content.ExorLive
{
    public class ExorLivePageViewModel : ContentPageViewModelBase
    {
        private const string AUTH_EXORLIVE = "https://auth.exorlive.com";

        private readonly ISessionData _SessionData;

        private string _WebLink;
        public string WebLink
        {
            get => _WebLink;
            set => SetField(ref this._WebLink, value);
        }

        public ExorLivePageViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
        }

        public async Task Initialize()
        {
            if( !_SessionData.AppData.ExorLiveModel.HasAccessToken )
                WorkStart(ResourceStrings.ExorLivePageViewModel_LoadingExorLive);

            var tokenAccessResult = await _SessionData.AppData.ExorLiveModel?.GetAccessToken();

            // A null result and an unsuccessful one take the same path; the message argument is
            // null-safe, so string.Format inserts an empty reason when there is no result.
            if (tokenAccessResult?.Success != true)
            {
                ShowErrorToast(string.Format(ResourceStrings.ExorLivePageViewModel_ServerErrorFormat, tokenAccessResult?.Message));
                if (IsBusy)
                    WorkEnded();

                return;
            }

            // The token is appended as-is as the access_token query parameter on the root of the
            // auth host constant.
            WebLink = AUTH_EXORLIVE + "/?access_token=" + tokenAccessResult.Result.AccessToken;
            
        }
    }
}

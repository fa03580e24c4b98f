/*
 * Caches an ExorLive token result for 30 minutes. Refresh fetches it through IExorLiveService
 * using the session's solution and current user, and stamps the time only on success.
 * GetAccessToken returns the cached result while it is fresh and otherwise refreshes it.
 */
using System;
using System.Threading.Tasks;
using LoyaltyApp.Infrastructure.Services.ExorLive;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Services.Models;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.Session.Models
{
    public class ExorLiveUserModel : LoyaltyAppExorLiveModel
    {
        /// <summary>
        /// The last fetched result, kept even when it failed.
        /// </summary>
        private ExecuteResult<ExorLiveTokenModel> _TokenModel;

        /// <summary>
        /// Set only after a successful fetch. It stays null until the first success.
        /// </summary>
        private DateTime? _AccessTokenTime;

        public async Task Refresh()
        {
            var session = TinyIoCContainer.Current.Resolve<ISessionData>();

            if (IsEnabled)
            {
                // Requires a logged-in user whose Guid has a value, because .Value throws
                // otherwise.
                var exchangeResult = await TinyIoCContainer.Current.Resolve<IExorLiveService>().Get(session.AppData.SolutionId, session.Account.CurrentUser.Guid.Value);

                if (exchangeResult.Content?.Success == true)
                {
                    _AccessTokenTime = DateTime.Now;
                }

                // Stored even when it failed, so callers see the failure. Because the time was not
                // stamped, the next GetAccessToken call retries.
                _TokenModel = exchangeResult.Content;
            }
        }

        public bool HasAccessToken
        {
            get
            {
                // Uses local time. With a stamp of 10:00, the result is true at 10:29 and false
                // from 10:30.
                return _AccessTokenTime.HasValue ? (DateTime.Now - _AccessTokenTime.Value).TotalMinutes < 30 : false;
            }
        }

        public async Task<ExecuteResult<ExorLiveTokenModel>> GetAccessToken()
        {
            if (!HasAccessToken)
            {
                // Cleared first, so when Refresh fetches nothing because the feature is disabled,
                // the caller gets null instead of a stale token.
                _TokenModel = null;
                await Refresh();
            }

            return _TokenModel;
        }
    }
}

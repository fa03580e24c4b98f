/*
 * Wraps the base Get, Post and PostAsParams so every request carries the cached access-token
 * cookie and every response is checked for token changes. The token cookies live in the shared
 * ICacheService: any non-401 response overwrites them with the cookies it returns. A 401 whose
 * reason phrase marks the token as expired triggers a refresh call and one repeat of the original
 * request with the new cookie. Any other 401 signs the session out through ISessionData resolved
 * from TinyIoC. WeltaRioExchangeService derives from this class and calls these overrides after
 * adding its own cookies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using MelreVio.App.Core.Localization;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using Newtonsoft.Json;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.Services
{
    public abstract class TokenExchangeService : BaseExchangeService, ITokenExchangeService
    {
        private const string LOYALTY_ACCESS_TOKEN_COOKIE = "Loyalty.AccessToken";
        private const string LOYALTY_REFRESH_TOKEN_COOKIE = "Loyalty.RefreshToken";
        
        private ICacheService CacheService;

        public TokenExchangeService(ICurrentLocaleProvider localizationService, ICacheService cacheService) : base(localizationService)
        {
            CacheService = cacheService;
        }

        /// <summary>
        /// Sends once with the cached access token. If ValidateResult reports a successful refresh,
        /// the token cookie in the same list is swapped for the new one and the request is sent a
        /// second time. That second result is returned without another check. Post and PostAsParams
        /// below follow the same two-step pattern.
        /// </summary>
        public override async Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            cookies = AddTokenCookiesToRequest(cookies);
            
            var result = await base.Get<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            if (await ValidateResult(result))
            {
                cookies = AddTokenCookiesToRequest(cookies);
                result = await base.Get<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            }

            return result;
        }

        public override async Task<ExchangeResult<T>> Post<T>(string resource, object data, TimeSpan? timeoutOverride, CultureInfo requestedCulture = null, int maxRetries = 0, 
                                                              List<Cookie> cookies = null)
        {
            cookies = AddTokenCookiesToRequest(cookies);
            
            var result =  await base.Post<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            if (await ValidateResult(result))
            {
                cookies = AddTokenCookiesToRequest(cookies);
                result = await base.Post<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            }

            return result;
        }

        public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            cookies = AddTokenCookiesToRequest(cookies);
            
            var result =  await base.PostAsParams<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            if (await ValidateResult(result))
            {
                cookies = AddTokenCookiesToRequest(cookies);
                result = await base.PostAsParams<T>(resource, data, timeoutOverride, null, maxRetries, cookies);
            }

            return result;
        }

        
        /// <summary>
        /// Returns true only when the request should be repeated. That needs all four: a 401, a
        /// reason phrase equal to the numeric value of TokenValidationResult.Expired, a cached
        /// refresh cookie, and a refresh call that reported Success. A null result or null Response
        /// returns false with no side effects.
        /// </summary>
        private async Task<bool> ValidateResult<T>(ExchangeResult<T> result)
        {
            if (result?.Response != null)
            {
                // Any non-401 response, successful or not, may carry renewed token cookies, so
                // they are copied into the cache.
                if (result.Response.StatusCode != HttpStatusCode.Unauthorized)
                {
                    UpdateTokenCookiesFromResponse(result.Cookies);
                }
                else if (result.Response.ReasonPhrase == ((int) TokenValidationResult.Expired).ToString() && CacheService.RefreshTokenCookie != null)
                {
                    // Calls the base class directly, so the refresh request gets no access-token
                    // cookie from this class and its result is not run through ValidateResult.
                    // Only the refresh token value is sent, as data.
                    var refreshResult = await base.PostAsParams<RefreshTokenResult>("loyaltyApp/Account/RefreshToken", new { refreshToken = CacheService.RefreshTokenCookie.Value });

                    // A failed or empty refresh falls through to false without signing out, and
                    // the caller then receives the original 401 result.
                    if (refreshResult.Content?.Success ?? false)
                    {
                        UpdateTokenCookiesFromResponse(refreshResult.Cookies);
                        return true;
                    }
                }
                else
                {
                    // Reached for a 401 that is not an expiry, or for an expiry when no refresh
                    // cookie is cached; either way the current account is signed out.
                    ISessionData data = TinyIoCContainer.Current.Resolve<ISessionData>();
                    await data.Account.SignOut(data);
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces any access-token cookie already in the list with the cached one, creating the
        /// list when needed. With no cached token the list is returned unchanged, possibly null.
        /// The refresh token is never added here.
        /// </summary>
        private List<Cookie> AddTokenCookiesToRequest(List<Cookie> cookies)
        {
            if (CacheService.AccessTokenCookie != null)
            {
                if (cookies == null) cookies = new List<Cookie>();
                var cookie = cookies.FirstOrDefault(x => x.Name == LOYALTY_ACCESS_TOKEN_COOKIE);
                if (cookie != null)
                    cookies.Remove(cookie);
                cookies.Add(CacheService.AccessTokenCookie);
            }

            return cookies;
        }
        
        /// <summary>
        /// Only the two token cookie names are stored; other cookies in the response are ignored,
        /// and a token absent from the response keeps its cached value.
        /// </summary>
        private void UpdateTokenCookiesFromResponse(IList<Cookie> cookies)
        {
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name == LOYALTY_ACCESS_TOKEN_COOKIE)
                {
                    CacheService.AccessTokenCookie = cookie;
                }
                else if (cookie.Name == LOYALTY_REFRESH_TOKEN_COOKIE)
                {
                    CacheService.RefreshTokenCookie = cookie;
                }
            }
        }

        
    }
}

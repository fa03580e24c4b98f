/*
 * Concrete exchange client for the loyalty API, with its base address taken from ExchangeSetup.
 * Each Get, Post and PostAsParams first checks network and server state, then adds a
 * user-identifier cookie and a version cookie. It then hands the call to the token-handling layer
 * in TokenExchangeService. When offline, or when any exception is thrown, callers get an empty
 * result instead of an exception, and the exception is reported to App Center. The
 * HandleStatusCode override repairs JSON bodies that lack their closing bracket before
 * deserializing successful responses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using MelreVio.App.Core.Localization;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Session;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.Services
{
    public class WeltaRioExchangeService : TokenExchangeService, IWeltaRioExchangeService
    {
        /// <summary>
        /// Built fresh on each read from the session's current user, falling back to Guid.Empty
        /// when the session, account or user is missing, so the cookie always has a value.
        /// </summary>
        public Cookie UserIdentifier
        {
            get
            {
                return new Cookie()
                {
                    Name = "UserIdentifier",
                    Value = (TinyIoCContainer.Current.Resolve<ISessionData>()?.Account?.CurrentUser?.Guid ?? Guid.Empty).ToString()
                };
            }
        }

        private const string LOYALTY_VERSION_COOKIE = "Loyalty.Version";

        public WeltaRioExchangeService(ICurrentLocaleProvider localeProvider, ICacheService cacheService) : base(localeProvider, cacheService)
        {
            BaseAddress = new Uri(ExchangeSetup.WeltaRioApiURL);
        }

        /// <summary>
        /// When VerifyConnection fails, no request is sent and the connection page is shown
        /// instead, while callers receive EmptyResult. Post and PostAsParams below have the same
        /// shape.
        /// </summary>
        public override async Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            if (VerifyConnection())
            {
                try
                {
                    // The cookies are added before the token layer runs. A retry after a token
                    // refresh reuses this same list, with these cookies already in it.
                    cookies = HandleUserIdentifierCookie(cookies);
                    return await base.Get<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
                }
                catch (Exception ex)
                {
                    // Any exception from the call chain is reported to App Center Crashes and
                    // replaced by an empty result.
                    Crashes.TrackError(ex);
                    return EmptyResult<T>();
                }
            }
            else
                return EmptyResult<T>();

        }

        public override async Task<ExchangeResult<T>> Post<T>(string resource, object data, TimeSpan? timeoutOverride, CultureInfo requestedCulture = null, int maxRetries = 0,
                                                              List<Cookie> cookies = null)
        {
            if (VerifyConnection())
            {
                try
                {
                    cookies = HandleUserIdentifierCookie(cookies);
                    return await base.Post<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return EmptyResult<T>();
                }
            }
            else
                return EmptyResult<T>();

        }

        public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, TimeSpan? timeoutOverride = null, CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            if (VerifyConnection())
            {
                try
                {
                    cookies = HandleUserIdentifierCookie(cookies);
                    return await base.PostAsParams<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return EmptyResult<T>();
                }
            }
            else
                return EmptyResult<T>();
        }

        /// <summary>
        /// Content is default(T), and Request and Response are null, with a non-null empty cookie
        /// list. Callers can tell this apart from a server reply by the null Response.
        /// </summary>
        public ExchangeResult<T> EmptyResult<T>()
        {
            return new ExchangeResult<T>(default(T), null, null, new List<Cookie>(), null);
        }

        /// <summary>
        /// Creates the list when it is null and appends both cookies without checking for existing
        /// ones; the version cookie value is fixed at "2".
        /// </summary>
        private List<Cookie> HandleUserIdentifierCookie(List<Cookie> cookies)
        {
            if (cookies == null)
                cookies = new List<Cookie>();

            cookies.Add(UserIdentifier);
            cookies.Add(new Cookie()
            {
                Name = LOYALTY_VERSION_COOKIE,
                Value = "2"
            });

            return cookies;
        }

        /// <summary>
        /// Patches bodies that lack their closing bracket before parsing. Traced: "[1,2" becomes
        /// "[1,2]", and "[{"a":1}" becomes "[{"a":1}]". "{"a":1]" has its "]" replaced by "}", and
        /// "{"a":1" gains a "}". Null or empty content skips the patching.
        /// </summary>
        protected override async Task<ExchangeResult<T>> HandleStatusCode<T>(HttpResponseMessage response, string jsonContent,
                                                                             List<Cookie> cookies,
                                                                             HttpRequestMessage request,
                                                                             HttpRequestMessage originalRequest,
                                                                             bool hasRedirected = false,
                                                                             TimeSpan? timeoutOverride = null,
                                                                             int maxRetries = 0)
        {
            if (!string.IsNullOrEmpty(jsonContent))
            {
                if (jsonContent.StartsWith("[") && !jsonContent.EndsWith("]"))
                    jsonContent += "]";
                // Runs after the array rule, so an object wrongly closed with "]" becomes a closed
                // object. The next check then finds it ending in "}" and adds nothing.
                if (jsonContent.StartsWith("{") && jsonContent.EndsWith("]"))
                {
                    jsonContent = jsonContent.Remove(jsonContent.Length - 1, 1);
                    jsonContent += "}";
                }
                if (jsonContent.StartsWith("{") && !jsonContent.EndsWith("}"))
                    jsonContent += "}";
            }
            
            // Only success statuses are parsed, with dates read as UTC.
            if (response.IsSuccessStatusCode)
            {
                //Binding returned json to object
                var returnedObject = JsonConvert.DeserializeObject<T>(jsonContent, new JsonSerializerSettings
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                });

                return new ExchangeResult<T>(returnedObject, request, response, cookies, null);
            }

            // Non-success responses keep the request, response and cookies with default content,
            // so TokenExchangeService can read the status code and reason phrase.
            return new ExchangeResult<T>(default(T), request, response, cookies, null);
        }


        /// <summary>
        /// True only when ExchangeSetup reports ServerState.OK. Otherwise it returns false at once,
        /// while the connection page is pushed later on the UI thread.
        /// </summary>
        private bool VerifyConnection()
        {
            bool ok = false;
            ServerState state = ExchangeSetup.GetNetworkAndServerState();

            if (state != ServerState.OK)
            {
                // For a MainPage, the connection page goes onto its Detail, which is cast to
                // NavigationPage. A plain NavigationPage root gets it directly, and any other root
                // shows nothing.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Application.Current.MainPage is Content.Main.MainPage mainPage)
                        ((NavigationPage) mainPage.Detail).PushAsync(new Content.InternetConnection.InternetConnectionPage(state));
                    else if (Application.Current.MainPage is NavigationPage mainPageNav)
                        mainPageNav.PushAsync(new Content.InternetConnection.InternetConnectionPage(state));
                    else
                        return;
                });
            }
            else
            {
                ok = true;
            }

            return ok;
        }
    }
}

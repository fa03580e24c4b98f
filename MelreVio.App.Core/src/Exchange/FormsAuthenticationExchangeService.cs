/*
 * Adds forms-authentication cookie handling around every Get, Post and PostAsParams of
 * BaseExchangeService. Before each request the stored cookie is appended to the outgoing cookies.
 * After it, the response cookies are scanned and any .ASPXAUTH cookie replaces the stored one, so
 * a renewed ticket is kept for the next call. Subclasses decide where FormsAuthentication and
 * RememberMe are kept, and SignOut clears both.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MelreVio.App.Core.Localization;

namespace MelreVio.App.Core.Exchange
{
    public abstract class FormsAuthenticationExchangeService : BaseExchangeService, IFormsAuthenticationExchangeService
    {
        #region Public Abstract Members
        public abstract Cookie FormsAuthentication { get; set; }

        public abstract bool RememberMe { get; set; }

        #endregion
        public FormsAuthenticationExchangeService(ICurrentLocaleProvider localizationService) : base(localizationService)
        {
        }

        public override async Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            cookies = HandleFormsAuthenticationCookie(cookies);
            var result = await base.Get<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
            UpdateFormsAuthenticationCookie(result.Cookies);
            return result;
        }

        public override async Task<ExchangeResult<T>> Post<T>(string resource, object data, TimeSpan? timeoutOverride, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            cookies = HandleFormsAuthenticationCookie(cookies);
            var result = await base.Post<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
            UpdateFormsAuthenticationCookie(result.Cookies);
            return result;
        }

        public override async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
        {
            cookies = HandleFormsAuthenticationCookie(cookies);
            var result = await base.PostAsParams<T>(resource, data, timeoutOverride, requestedCulture, maxRetries, cookies);
            UpdateFormsAuthenticationCookie(result.Cookies);
            return result;
        }

        /// <summary>
        /// When the caller passes a list, the cookie is appended to that same list, so the caller's
        /// list holds it afterwards. A new list is made only when null was passed and a cookie is
        /// stored. With no stored cookie the input, even null, is returned unchanged.
        /// </summary>
        private List<Cookie> HandleFormsAuthenticationCookie(List<Cookie> cookies)
        {
            if (this.FormsAuthentication != null)
            {
                if (cookies == null)
                {
                    cookies = new List<Cookie>();
                }

                cookies.Add(this.FormsAuthentication);
            }

            return cookies;
        }

        private void UpdateFormsAuthenticationCookie(IList<Cookie> cookies)
        {
            // If several .ASPXAUTH cookies come back the last one wins; with none, the stored
            // cookie is kept.
            foreach (var cookie in cookies)
            {
                if (cookie.Name == ".ASPXAUTH")
                {
                    this.FormsAuthentication = cookie;
                }    
            }
        }

        public void SignOut()
        {
            // Only local state is cleared; no request goes to the server.
            this.FormsAuthentication = null;
            this.RememberMe = false;
        }
    }
}

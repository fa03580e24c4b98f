/*
 * Common contract for requests to a remote service. Each method takes a resource name and optional
 * payload, timeout override, culture, retry count and cookies, and returns an ExchangeResult<T>.
 * FormsAuthenticationExchangeService reads that result's cookies to refresh its stored ticket.
 */
using System;
using System.Threading.Tasks;

namespace MelreVio.App.Core.Exchange
{
    public interface IExchangeService
    {
        Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, System.Collections.Generic.List<System.Net.Cookie> cookies = null);
        Task<ExchangeResult<T>> Post<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, System.Collections.Generic.List<System.Net.Cookie> cookies = null);
        Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, System.Collections.Generic.List<System.Net.Cookie> cookies = null);
    }
}

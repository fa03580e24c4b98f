/*
 * Builds HTTP requests for a service, sends them and turns the outcome into ExchangeResult
 * objects. Get, PostAsParams and Post each build a request with a relative URI, add a locale
 * header and hand it to HandleRequest. HandleRequest retries up to maxRetries extra times, then
 * routes a transport failure to HandleWebException and any response to HandleStatusCode;
 * subclasses can override both. Query strings come from the properties of a data object, and JSON
 * bodies and replies use Newtonsoft settings configured for NodaTime with the Tzdb provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using MelreVio.App.Core.Localization;
using MelreVio.App.Core.CustomDebugging;
using NodaTime.Serialization.JsonNet;
using Newtonsoft.Json;

namespace MelreVio.App.Core.Exchange
{
	public abstract partial class BaseExchangeService : IExchangeService
	{
		/// <summary>
		/// AddRequestedLocale throws when this is null, so every request built by Get, Post or
		/// PostAsParams needs it set through the constructor.
		/// </summary>
		private ICurrentLocaleProvider _CurrentLocaleProvider;

		public BaseExchangeService(ICurrentLocaleProvider localizationService)
		{
			_CurrentLocaleProvider = localizationService;
		}
		public Uri BaseAddress { get; protected set; }

		#region Helper   

		/// <summary>
		/// Joins baseAddress, path and query text into one absolute URI and sends it synchronously;
		/// data, when non-null, becomes the JSON body.
		/// </summary>
		private HttpResponseMessage SendInternal(HttpMethod httpMethod, string baseAddress, string path = "/", object query = null, object data = null)
		{
			if (httpMethod == null)
				throw new ArgumentNullException("httpMethod");

			if (string.IsNullOrWhiteSpace(baseAddress))
				throw new ArgumentException("The value cannot be null, empty or consist only of white-space characters.", "baseAddress");

			Uri requestUri = new Uri(baseAddress + path + GetQueryString(query));

			HttpRequestMessage request = new HttpRequestMessage(httpMethod, requestUri);

			request.Content = GetStringContent(data);
			return SendInternal(request);
		}

		/// <summary>
		/// Uses a fresh handler and client for each call, asks for JSON through the Accept header
		/// and blocks on SendAsync; both objects are disposed when the method returns.
		/// </summary>
		private HttpResponseMessage SendInternal(HttpRequestMessage request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			using (var handler = new HttpClientHandler())
			using (var client = new HttpClient(handler, false))
			{
				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

				return client.SendAsync(request).Result;
			}
		}

		/// <summary>
		/// Null data means the request gets no body.
		/// </summary>
		private StringContent GetStringContent(object data)
		{
			if (data == null)
			{
				return null;
			}
			var settings = new JsonSerializerSettings();
			settings.ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb);

			return new StringContent(JsonConvert.SerializeObject(data, settings), Encoding.UTF8, "application/json");
		}

		/// <summary>
		/// With one object argument the params array wraps it, so data is not null there. A null or
		/// property-less object gives a lone "?", and new { page = 2, q = "a b" } gives
		/// "?page=2&amp;q=a%20b".
		/// </summary>
		private string GetQueryString(params object[] data)
		{
			if (data == null)
				return string.Empty;
			return "?" + string.Join("&", GetQueryParameters(data));
		}

		/// <summary>
		/// Yields one key=value pair for each property of each non-null item, in the order
		/// reflection returns them; null items are skipped.
		/// </summary>
		private IEnumerable<string> GetQueryParameters(params object[] data)
		{
			if (data == null || data.Length == 0)
				yield break;

			foreach (var item in data)
			{
				if (item == null)
					continue;

				foreach (var prop in item.GetType().GetRuntimeProperties())
					yield return GetQueryParameter(prop.Name, prop.GetValue(item, null));
			}
		}

		private string GetQueryParameter(string key, object value)
		{
			// Only DateTime gets round-trip "O" formatting. All other values use the invariant
			// culture through string.Format, so decimals always come out with a point.
			if (value is DateTime)
				value = ((DateTime)value).ToString("O"); // ISO 8601 format

			// A null value formats as empty text, giving "key=". Both key and value are
			// percent-escaped, so 2.5m under the key "amount" becomes "amount=2.5".
			return Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(string.Format(CultureInfo.InvariantCulture, "{0}", value));
		}
		#endregion
		/// <summary>
		/// The query string is appended to the relative resource. The logged URL is prefixed with
		/// BaseAddress, but the request itself holds only the relative part. Exceptions and status
		/// are logged rather than thrown, and the result is returned either way; a missing response
		/// logs an empty status.
		/// </summary>
		public virtual async Task<ExchangeResult<T>> Get<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
		{
			using var debugger = new StopwatchDebugger(nameof(BaseExchangeService), nameof(Get), $"{BaseAddress}{resource}{GetQueryString(data)}");
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, resource + GetQueryString(data));
			AddRequestedLocale(request, requestedCulture);
			
			var result = await HandleRequest<T>(request, false, timeoutOverride, maxRetries,cookies);
			if (result.Exception != null)
			{
				debugger.Log("Request EXCEPTION: " + result.Exception?.ToString());
			}
			debugger.Log($"Request STATUSCODE: {result.Response?.StatusCode}");
			return result;
		}

		/// <summary>
		/// Sends a POST whose data travels only in the query string, with no body.
		/// </summary>
		public virtual async Task<ExchangeResult<T>> PostAsParams<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
		{
			using var debugger = new StopwatchDebugger(nameof(BaseExchangeService), nameof(PostAsParams), $"{BaseAddress}{resource}{GetQueryString(data)}");

			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, resource + GetQueryString(data));
			AddRequestedLocale(request, requestedCulture);
			var result = await HandleRequest<T>(request, false, timeoutOverride, maxRetries, cookies);
			if (result.Exception != null)
			{
				debugger.Log("STATUSCODE: " + result.Exception?.ToString());
			}
			debugger.Log($"STATUSCODE: {result.Response?.StatusCode}");

			return result;
		}

		/// <summary>
		/// Sends data as a JSON body and adds no query string; without data the POST has no
		/// content.
		/// </summary>
		public virtual async Task<ExchangeResult<T>> Post<T>(string resource, object data = null, TimeSpan? timeoutOverride = null, System.Globalization.CultureInfo requestedCulture = null, int maxRetries = 0, List<Cookie> cookies = null)
		{
			using var debugger = new StopwatchDebugger(nameof(BaseExchangeService), nameof(Post), $"{BaseAddress}{resource}");

			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, resource);
			AddRequestedLocale(request, requestedCulture);

			if (data != null)
				request.Content = GetStringContent(data);

			var result = await HandleRequest<T>(request, false,timeoutOverride, maxRetries, cookies);
			if (result.Exception != null)
			{
				debugger.Log("STATUSCODE: " + result.Exception?.ToString());
			}
			debugger.Log($"STATUSCODE: {result.Response?.StatusCode}");

			return result;
		}

		/// <summary>
		/// Clones the request once and passes both the clone and the original to each attempt. The
		/// loop makes 1 + maxRetries attempts and stops at the first success status, so maxRetries
		/// 2 means at most 3 calls. Only the last attempt's result is used. A negative maxRetries
		/// runs no attempt and leaves result null, so the read after the loop throws.
		/// </summary>
		protected async Task<ExchangeResult<T>> HandleRequest<T>(HttpRequestMessage originalRequest, bool hasRedirected = false, TimeSpan? timeoutOverride = null, int maxRetries = 0, List<Cookie> cookies = null)
		{

			var request = Clone(originalRequest);

			HandleRequestResult result = null;
			for (int retryCount = 0; retryCount < 1 + maxRetries; retryCount++)
			{
				CustomDebug.WriteLine($"retrycount: {retryCount}");
				result = await _HandleRequest<T>(originalRequest, request, hasRedirected, timeoutOverride , cookies);
				if (result.Response != null && result.Response.IsSuccessStatusCode)
				{
					break;
				}
			}

			// A transport failure comes back as a result with the WebException and its status set
			// and no response. It is not thrown.
			if (result.WebException != null)
			{
				return await HandleWebException<T>(result.WebException, result.Request, originalRequest, hasRedirected, timeoutOverride, maxRetries);
			}
			else
			{
				return await HandleStatusCode<T>(result.Response, result.JsonContent, result.Cookies, result.Request, originalRequest, hasRedirected, timeoutOverride, maxRetries);
			}
		}

		/// <summary>
		/// Returns default content, no response and an empty cookie list, with the exception and
		/// its Status copied in. The method is virtual, so a subclass can replace this handling.
		/// </summary>
		protected virtual async Task<ExchangeResult<T>> HandleWebException<T>(WebException exception, HttpRequestMessage request, HttpRequestMessage originalRequest, bool hasRedirected = false, TimeSpan? timeoutOverride = null, int maxRetries = 0)
		{
			return new ExchangeResult<T>(default(T), request, null, null, exception, exception.Status);
		}

		
		/// <summary>
		/// A success status deserializes jsonContent into T with the NodaTime-aware settings. Any
		/// other status keeps default content but still returns the response and cookies, so
		/// callers can read the status code. The response must be non-null here, because
		/// IsSuccessStatusCode is read first.
		/// </summary>
		protected virtual async Task<ExchangeResult<T>> HandleStatusCode<T>(HttpResponseMessage response, string jsonContent, List<Cookie> cookies, HttpRequestMessage request, HttpRequestMessage originalRequest, bool hasRedirected = false, TimeSpan? timeoutOverride = null, int maxRetries = 0)
		{
			if (response.IsSuccessStatusCode)
			{
				var settings = new JsonSerializerSettings();
				settings.ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb);
				return new ExchangeResult<T>(JsonConvert.DeserializeObject<T>(jsonContent, settings), request, response, cookies, null);
			}
			else
			{
				return new ExchangeResult<T>(default(T), request, response, cookies, null);
			}
		}

		/// <summary>
		/// The clone shares the same Content object rather than a copy. Headers are copied without
		/// validation, so values accepted on the original are not rejected.
		/// </summary>
		public HttpRequestMessage Clone(HttpRequestMessage request)
		{
			var clone = new HttpRequestMessage(request.Method, request.RequestUri);
			clone.Content = request.Content;
			clone.Version = request.Version;
			foreach (KeyValuePair<string, object> prop in request.Properties)
				clone.Properties.Add(prop);
			foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
				clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
			return clone;
		}
		
		/// <summary>
		/// An explicit culture wins; otherwise the provider's current culture is used, and when
		/// both are null no locale header is added. The header carries the culture name, such as
		/// "en-US".
		/// </summary>
		private void AddRequestedLocale(HttpRequestMessage message, CultureInfo requestedCulture)
		{
			if (_CurrentLocaleProvider == null)
			{
				throw new NullReferenceException("Type " + GetType().FullName + " inheriting from BaseExchangeService has _CurrentLocaleProvider property with null value");
			}
			if (requestedCulture == null)
				requestedCulture = _CurrentLocaleProvider.GetCurrentCultureInfo();
			if (requestedCulture != null)
			{
				message.Headers.Add("locale", requestedCulture.Name);
			}
		}
	}

    public class RedirectApiResponseExceptionContent
    {
		public string Location { get; set; }
		public string Token { get; set; }
	}

	/// <summary>
	/// Carries one attempt's outcome from _HandleRequest to HandleRequest. A non-null WebException
	/// sends it to HandleWebException instead of HandleStatusCode.
	/// </summary>
	class HandleRequestResult
    {
        public HandleRequestResult(HttpResponseMessage response, string jsonContent, List<Cookie> cookies, HttpRequestMessage request, WebException webException = null)
        {
            Response = response;
            JsonContent = jsonContent;
            Cookies = cookies;
			Request = request;
			WebException = webException;
        }

		public HttpRequestMessage Request { get; set; }
		public HttpResponseMessage Response { get; set; }
        public string JsonContent { get; set; }
        public List<Cookie> Cookies { get; set; }
        public WebException WebException { get; set; }
    }
}

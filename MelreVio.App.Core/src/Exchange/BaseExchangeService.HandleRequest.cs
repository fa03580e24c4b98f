/*
 * Runs a single HTTP attempt on its own HttpClientHandler and HttpClient, both disposed
 * afterwards. The response, its body text, the cookies the server set and the request actually
 * sent are packed into a HandleRequestResult, and failures come back as a WebException inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelreVio.App.Core.Exchange
{
	public abstract partial class BaseExchangeService
	{
		/// <summary>
		/// Sends one attempt: a fresh copy of the request goes out against BaseAddress with the given cookies.
		/// A transport failure or time-out comes back in the result's WebException, never thrown.
		/// </summary>
		private async Task<HandleRequestResult> _HandleRequest<T>(HttpRequestMessage originalRequest, HttpRequestMessage request, bool hasRedirected, TimeSpan? timeoutOverride, List<Cookie> cookies)
		{
			var attempt = Clone(request);
			if (request.Content != null)
			{
				// The body is read as text and rewrapped with its content type, so the attempt
				// carries its own content object, since an HttpRequestMessage cannot be sent
				// twice.
				attempt.Content = new StringContent(await request.Content.ReadAsStringAsync());
				attempt.Content.Headers.ContentType = request.Content.Headers.ContentType;
			}

			var container = new CookieContainer();
			foreach (var cookie in cookies ?? new List<Cookie>())
				container.Add(BaseAddress, new Cookie(cookie.Name, cookie.Value));

			using (var handler = new HttpClientHandler { CookieContainer = container, UseCookies = true })
			using (var client = new HttpClient(handler) { BaseAddress = BaseAddress })
			{
				if (timeoutOverride.HasValue)
					client.Timeout = timeoutOverride.Value;
				try
				{
					var response = await client.SendAsync(attempt);
					var jsonContent = await response.Content.ReadAsStringAsync();
					// Keeps only the cookies named in this response's Set-Cookie headers, so
					// cookies the caller passed in but the server did not set again are left out.
					var responseCookies = container.GetCookies(new Uri(BaseAddress, attempt.RequestUri)).Cast<Cookie>()
						.Where(x => response.Headers.TryGetValues("Set-Cookie", out var values) && values.Any(v => v.StartsWith(x.Name + "=")))
						.ToList();
					return new HandleRequestResult(response, jsonContent, responseCookies, attempt);
				}
				catch (TaskCanceledException)
				{
					// HttpClient signals its timeout as TaskCanceledException; the caller's
					// cookies are returned unchanged.
					return new HandleRequestResult(null, null, cookies ?? new List<Cookie>(), attempt, new WebException("The request timed out.", WebExceptionStatus.Timeout));
				}
				catch (HttpRequestException e)
				{
					// An inner WebException keeps its own status; otherwise ConnectFailure is
					// used.
					var status = (e.InnerException as WebException)?.Status ?? WebExceptionStatus.ConnectFailure;
					return new HandleRequestResult(null, null, cookies ?? new List<Cookie>(), attempt, new WebException(e.Message, e, status, null));
				}
			}
		}
	}
}

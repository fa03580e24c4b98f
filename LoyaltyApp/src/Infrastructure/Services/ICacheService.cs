/*
 * Caches results of service calls under string keys, with three lookup variants whose names set
 * the order of cache and service use; one reports through a callback and two take an expiration.
 * It also holds the access and refresh token cookies.
 */
using MelreVio.App.Core.Exchange;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services
{
	public interface ICacheService
	{
		Cookie AccessTokenCookie { get; set; }
		Cookie RefreshTokenCookie { get; set; }
		void Shutdown();

		Task Clear();
		Task GetCacheThenServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod);
		Task<T> GetServiceOrCacheValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, TimeSpan expiration);
		Task<T> GetCacheOrServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, TimeSpan expiration);
		void ClearCookies();
	}
}

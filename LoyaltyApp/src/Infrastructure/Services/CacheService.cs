/*
 * Wraps an encrypted SQLite blob cache, which opens lazily, with three ways of combining cached
 * values and service calls, plus storage for authentication cookies. The local cache holds service
 * results under caller keys, while BlobCache.Secure holds single values such as the refresh-token
 * cookie. The constructor blocks until that cookie is read, so RefreshTokenCookie is filled from
 * the first use. Clear empties and compacts the cache, closes it and drops both cookies; the next
 * access to Cache opens a new instance.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.IO;
using Akavache;
using System.Reactive.Linq;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using MelreVio.App.Core.Exchange;
using TinyIoC;
using LoyaltyApp.Infrastructure.Helpers;
using Akavache.Sqlite3;

namespace LoyaltyApp.Infrastructure.Services {
    public class CacheService : ICacheService {
        private static string REFRESH_TOKEN_KEY = "RefreshTokenCookie";

        public Lazy<IBlobCache> Cache { get; set; }

        private Cookie _RefreshTokenCookie;

        public CacheService() {
            // The database file, and the filesystem provider resolution, are deferred until
            // Cache.Value is first read.
            Cache = new Lazy<IBlobCache>(NewBlobCache);

            // Waits so the getter reflects the persisted refresh cookie as soon as construction
            // returns.
            Task.Run(async () => await InitCookies()).Wait();
        }

        private IBlobCache NewBlobCache() {
            var provider = TinyIoCContainer.Current.Resolve<IFilesystemProvider>();
            var directory = provider.GetDefaultSecretCacheDirectory();
            // The directory must exist before the SQLite file is created inside it.
            provider.CreateRecursive(directory).SubscribeOn(BlobCache.TaskpoolScheduler).Wait();
            return new SQLiteEncryptedBlobCache(Path.Combine(directory, "loyaltyapp.db"));
        }

        public void Shutdown() {
            // Skips closing when the cache was never opened, and avoids opening it only to shut
            // it.
            if (Cache.IsValueCreated) {
                Cache.Value.Dispose();
                Cache.Value.Shutdown.Wait();
                // A fresh Lazy lets later calls reopen the database after shutdown.
                Cache = new Lazy<IBlobCache>(NewBlobCache);
            }
        }

        public async Task Clear() {
            await Cache.Value.InvalidateAll();
            await Cache.Value.Vacuum();
            // Runs after the awaited invalidate and vacuum, so both finish before the instance is
            // disposed.
            Shutdown();
            ClearCookies();
        }

        /// <summary>
        /// When the key is cached, postResultMethod receives the cached value, and the service call
        /// runs unawaited and may invoke it again with newer content. Otherwise the service result
        /// is stored without expiration, and null content yields default.
        /// </summary>
        public async Task GetCacheThenServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod) {
            if ((await Cache.Value.GetAllKeys()).Contains(cacheKey)) {
                var cachedValue = await Cache.Value.GetObject<T>(cacheKey);
                CallServiceMethod(cacheKey, cachedValue, serviceMethodCall, postResultMethod);
                postResultMethod(cachedValue);
            } else {
                var resultValue = await serviceMethodCall();
                if (resultValue.Content != null) {
                    T result = resultValue.Content;
                    await Cache.Value.InsertObject(cacheKey, result);
                    postResultMethod(result);
                } else {
                    postResultMethod(default);
                }
            }
        }

        /// <summary>
        /// Service first: non-null content is cached with the expiration and returned; otherwise
        /// the last cached value, or default when none exists.
        /// </summary>
        public async Task<T> GetServiceOrCacheValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, TimeSpan expiration) {
            var resultValue = await serviceMethodCall();
            if (resultValue.Content != null) {
                var result = resultValue.Content;
                await Cache.Value.InsertObject(cacheKey, result, expiration);
                return result;
            } else if ((await Cache.Value.GetAllKeys()).Contains(cacheKey)) {
                return await Cache.Value.GetObject<T>(cacheKey);
            } else {
                return default;
            }
        }
        /// <summary>
        /// Cache first: the service is called only when the key is absent.
        /// </summary>
        public async Task<T> GetCacheOrServiceValue<T>(string cacheKey, Func<Task<ExchangeResult<T>>> serviceMethodCall, TimeSpan expiration) {
            if ((await Cache.Value.GetAllKeys()).Contains(cacheKey)) {
                return await Cache.Value.GetObject<T>(cacheKey);
            } else {
                var resultValue = await serviceMethodCall();
                if (resultValue.Content != null) {
                    var result = resultValue.Content;
                    await Cache.Value.InsertObject(cacheKey, result, expiration);
                    return result;
                } else {
                    return default;
                }
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions. Nothing is written or
        /// reported when content is null or CompareHelper.Compare finds it equal to previousValue.
        /// </summary>
        private async void CallServiceMethod<T>(string cacheKey, T previousValue, Func<Task<ExchangeResult<T>>> serviceMethodCall, Action<T> postResultMethod) {
            var resultValue = await serviceMethodCall();
            if (resultValue.Content != null) {
                var result = resultValue.Content;
                if (!CompareHelper.Compare(result, previousValue)) {
                    await Cache.Value.InsertObject(cacheKey, result);
                    postResultMethod(result);
                }
            }
        }

        public async Task<T> GetSecureValue<T>(string key) where T : class {
            // Any error from the lookup, including a missing key, becomes default, which is null
            // for this class-constrained T.
            return await BlobCache.Secure.GetObject<T>(key).Catch(Observable.Return<T>(default));
        }

        /// <summary>
        /// The insert is not awaited, so this returns without waiting for the write.
        /// </summary>
        public void PutSecureValue<T>(string key, T value) {
            BlobCache.Secure.InsertObject(key, value);
        }

        public void ClearSecureValue(string key) {
            try {
                BlobCache.Secure.Invalidate(key);
            } catch (Exception) {

            }
        }

        private async Task InitCookies() {
            _RefreshTokenCookie = await GetSecureValue<Cookie>(REFRESH_TOKEN_KEY);
        }

        public void ClearCookies() {
            // The access cookie lives only in memory; the refresh cookie is also removed from
            // secure storage.
            AccessTokenCookie = null;
            ClearSecureValue(REFRESH_TOKEN_KEY);
            _RefreshTokenCookie = null;
        }

        public Cookie AccessTokenCookie { get; set; }

        public Cookie RefreshTokenCookie {
            get {
                return _RefreshTokenCookie;
            }
            set {
                // If the held cookie's Value is "a" and a new cookie with Value "a" arrives,
                // nothing is written and the old object stays. Assigning null always persists null
                // and clears the field.
                if (_RefreshTokenCookie == null || value == null || (_RefreshTokenCookie.Value != value.Value)) {
                    PutSecureValue(REFRESH_TOKEN_KEY, value);
                    _RefreshTokenCookie = value;
                }
            }
        }
    }
}

// Stand-in for Akavache: the blob cache interfaces, BlobCache (Secure store, application name,
// task pool scheduler), the file system provider and the JSON object methods. Every cache
// operation does its work when called and returns an observable that emits one value and
// completes (or fails), so callers may await it, wait on it or ignore it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using Akavache.Sqlite3;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>
        /// The stored bytes; a missing or expired key fails with KeyNotFoundException.
        /// </summary>
        IObservable<byte[]> Get(string key);

        /// <summary>
        /// The keys that have not expired.
        /// </summary>
        IObservable<IEnumerable<string>> GetAllKeys();

        IObservable<Unit> Invalidate(string key);

        IObservable<Unit> InvalidateAll();

        /// <summary>
        /// Drops the expired entries from the store.
        /// </summary>
        IObservable<Unit> Vacuum();

        /// <summary>
        /// Emits and completes once the cache is disposed.
        /// </summary>
        IObservable<Unit> Shutdown { get; }
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public interface IFilesystemProvider
    {
        string GetDefaultSecretCacheDirectory();

        IObservable<Unit> CreateRecursive(string path);
    }

    /// <summary>
    /// Keeps the caches under LocalApplicationData, in a folder named by BlobCache.ApplicationName.
    /// </summary>
    public class SimpleFilesystemProvider : IFilesystemProvider
    {
        public string GetDefaultSecretCacheDirectory() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), BlobCache.ApplicationName, "SecretCache");

        public IObservable<Unit> CreateRecursive(string path)
        {
            Directory.CreateDirectory(path);
            return Observable.Return(Unit.Default);
        }
    }

    public static class BlobCache
    {
        private static readonly object _Lock = new object();
        private static string _ApplicationName;
        private static SQLiteEncryptedBlobCache _Secure;

        public static string ApplicationName
        {
            get => _ApplicationName ?? throw new InvalidOperationException("BlobCache.ApplicationName is not set");
            set => _ApplicationName = value;
        }

        public static IScheduler TaskpoolScheduler => TaskPoolScheduler.Default;

        /// <summary>
        /// The store for secrets, a file in the secret cache directory. The directory is looked up
        /// on each use, so a new data folder (a new run of the device) gets its own store.
        /// </summary>
        public static ISecureBlobCache Secure
        {
            get
            {
                var provider = new SimpleFilesystemProvider();
                var directory = provider.GetDefaultSecretCacheDirectory();
                lock (_Lock)
                {
                    if (_Secure?.DatabaseFile != Path.Combine(directory, "secret.db"))
                    {
                        provider.CreateRecursive(directory);
                        _Secure = new SQLiteEncryptedBlobCache(Path.Combine(directory, "secret.db"));
                    }
                    return _Secure;
                }
            }
        }
    }

    /// <summary>
    /// Objects are stored as their JSON text.
    /// </summary>
    public static class JsonSerializationMixin
    {
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key) =>
            blobCache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data)));

        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            blobCache.Insert(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), absoluteExpiration);

        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, TimeSpan expiration) =>
            blobCache.InsertObject(key, value, DateTimeOffset.Now + expiration);
    }
}

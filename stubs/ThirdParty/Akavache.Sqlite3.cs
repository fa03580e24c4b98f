// Stand-in for Akavache.Sqlite3: a blob cache kept in the one file the caller names (the entries
// as JSON, written again on every change), so a restart finds what was stored. Nothing is
// encrypted here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : IBlobCache
    {
        private class Entry
        {
            public byte[] Value;
            public DateTimeOffset? Expiration;
        }

        private readonly Dictionary<string, Entry> _Entries;
        private readonly AsyncSubject<Unit> _Shutdown = new AsyncSubject<Unit>();
        private bool _Disposed;

        /// <summary>
        /// Opens the store in <paramref name="databaseFile"/>; its directory must exist.
        /// </summary>
        public SQLitePersistentBlobCache(string databaseFile)
        {
            DatabaseFile = databaseFile;
            _Entries = File.Exists(databaseFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(databaseFile))
                : new Dictionary<string, Entry>();
        }

        public string DatabaseFile { get; }

        public IObservable<Unit> Shutdown => _Shutdown;

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null) =>
            Change(() => _Entries[key] = new Entry { Value = data, Expiration = absoluteExpiration });

        public IObservable<byte[]> Get(string key) =>
            Run(() => IsLive(key) ? _Entries[key].Value : throw new KeyNotFoundException($"The given key '{key}' was not present in the cache."));

        public IObservable<IEnumerable<string>> GetAllKeys() => Run(() => (IEnumerable<string>)_Entries.Keys.Where(IsLive).ToList());

        public IObservable<Unit> Invalidate(string key) => Change(() => _Entries.Remove(key));

        public IObservable<Unit> InvalidateAll() => Change(() => _Entries.Clear());

        public IObservable<Unit> Vacuum() => Change(() =>
        {
            foreach (var key in _Entries.Keys.Where(key => !IsLive(key)).ToList())
                _Entries.Remove(key);
        });

        public void Dispose()
        {
            lock (_Entries)
            {
                if (_Disposed)
                    return;
                _Disposed = true;
            }
            _Shutdown.OnNext(Unit.Default);
            _Shutdown.OnCompleted();
        }

        private bool IsLive(string key) => _Entries.TryGetValue(key, out var entry) && !(entry.Expiration <= DateTimeOffset.Now);

        /// <summary>
        /// Changes the entries now and writes them to the file.
        /// </summary>
        private IObservable<Unit> Change(Action change) => Run(() =>
        {
            change();
            File.WriteAllText(DatabaseFile, JsonConvert.SerializeObject(_Entries));
            return Unit.Default;
        });

        /// <summary>
        /// Runs the operation now; its result or error comes as a one-value observable.
        /// </summary>
        private IObservable<T> Run<T>(Func<T> operation)
        {
            lock (_Entries)
            {
                try
                {
                    if (_Disposed)
                        throw new ObjectDisposedException(nameof(SQLitePersistentBlobCache));
                    return Observable.Return(operation());
                }
                catch (Exception ex)
                {
                    return Observable.Throw<T>(ex);
                }
            }
        }
    }

    public class SQLiteEncryptedBlobCache : SQLitePersistentBlobCache, ISecureBlobCache
    {
        public SQLiteEncryptedBlobCache(string databaseFile) : base(databaseFile)
        {
        }
    }
}

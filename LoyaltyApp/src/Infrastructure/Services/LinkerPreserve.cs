using Akavache.Sqlite3;

namespace LoyaltyApp.Infrastructure.Services
{
    public static class LinkerPreserve
    {
        /// <summary>
        /// Touches both SQLite cache types so the linker keeps them in the build.
        /// </summary>
        static LinkerPreserve()
        {
            // Here we force the linker to preserve both cache types that are offered in the Sqlite provider

            var _ = typeof(SQLitePersistentBlobCache).FullName;
            var __ = typeof(SQLiteEncryptedBlobCache).FullName;
        }
    }
}

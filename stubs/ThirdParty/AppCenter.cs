// Stand-in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes: the started services, the user
// id, one install id per install (kept in a file under LocalApplicationData), and error reports
// written to the log (standard output, as logcat lines).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly HashSet<Type> _Services = new HashSet<Type>();

        internal static string UserId { get; private set; }

        public static void Start(params Type[] services) => _Services.UnionWith(services);

        internal static bool IsStarted(Type service) => _Services.Contains(service);

        public static void SetUserId(string userId) => UserId = userId;

        /// <summary>
        /// The id made at the first call of this install, read back from its file after that.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AppCenter.installid");
            if (!Guid.TryParse(File.Exists(file) ? File.ReadAllText(file) : null, out var id))
            {
                id = Guid.NewGuid();
                File.WriteAllText(file, id.ToString());
            }
            return Task.FromResult<Guid?>(id);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Writes the error with its properties to the log; before AppCenter.Start(typeof(Crashes))
        /// the error is dropped, and the log says so.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            if (AppCenter.IsStarted(typeof(Crashes)))
                Console.WriteLine("E/AppCenterCrashes: error of user " + AppCenter.UserId + details + ": " + exception);
            else
                Console.WriteLine("E/AppCenterCrashes: Crashes is not started, error dropped" + details + ": " + exception.Message);
        }
    }
}

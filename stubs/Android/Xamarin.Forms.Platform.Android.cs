// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity and Forms.Init, which installs
// the phone's platform services (main-thread dispatch on the main looper, timers, OpenUri, named
// sizes, Application.Properties kept in a file, system resources, action sheets). Nothing is
// rendered: the device prints the pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application _Application;
        bool _Started;

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            _Application = application;
        }

        protected override void OnResume()
        {
            if (_Started)
                _Application?.SendResume();
            else
            {
                _Started = true;
                _Application?.SendStart();
            }
        }

        protected override void OnPause() => _Application?.SendSleep();

        /// <summary>
        /// An open drawer closes first, then the page gets the button (a navigation page pops);
        /// otherwise Android's default applies.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_Application?.MainPage is FlyoutPage flyout && flyout.IsPresented)
                flyout.IsPresented = false;
            else if (_Application?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// The last address handed to another app (browser, dialer, mail), for the device to show.
        /// </summary>
        internal static Uri LastOpenedUri;

        /// <summary>
        /// The open action sheet (Android's list dialog), for the device to show; null when none.
        /// </summary>
        internal static ActionSheetArguments Sheet;

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<SystemResourcesProvider>();
            DependencyService.Register<Deserializer>();
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(typeof(Forms), Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Forms), Page.ActionSheetSignalName, (page, sheet) => Sheet = sheet);
        }

        /// <summary>
        /// Closes the action sheet with the tapped button, or null when it is cancelled (back).
        /// </summary>
        internal static void CloseSheet(string button)
        {
            var sheet = Sheet;
            Sheet = null;
            sheet?.SetResult(button);
        }

        /// <summary>
        /// The app's private files, in the data folder.
        /// </summary>
        sealed class AppStore : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "files", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        sealed class PlatformServices : IPlatformServices
        {
            readonly Handler _Main = new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _Main.Post(action);

            public Ticker CreateTicker() => new LooperTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>
            /// Sizes in dp after Android's Material type scale.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : 16;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("This phone shows no images.");

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

            /// <summary>
            /// Hands the address to the app that opens it; the phone has a browser, a dialer and a
            /// mail app.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                if (!new[] { "http", "https", "tel", "mailto" }.Contains(uri.Scheme))
                    throw new InvalidOperationException("No Activity found to handle Intent { act=android.intent.action.VIEW dat=" + uri + " }");
                LastOpenedUri = uri;
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                _Main.PostDelayed(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication() => global::Android.App.Activity._Top?.Finish();

            /// <summary>
            /// Nothing is drawn, so native views take no room.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>
        /// Drives animations from a timer on the main looper.
        /// </summary>
        sealed class LooperTicker : Ticker
        {
            int _Run;

            protected override void EnableTimer()
            {
                var run = ++_Run;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (run == _Run)
                        SendSignals(16);
                    return run == _Run;
                });
            }

            protected override void DisableTimer() => _Run++;
        }

        /// <summary>
        /// The phone's styles are none of the app's concern: the app brings its own.
        /// </summary>
        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Keeps Application.Properties in a file in the app's data folder.
        /// </summary>
        sealed class Deserializer : IDeserializer
        {
            static readonly DataContractSerializer _Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            static string PropertyStore => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.Run(() =>
            {
                lock (_Serializer)
                {
                    if (!File.Exists(PropertyStore))
                        return new Dictionary<string, object>();
                    using (var stream = File.OpenRead(PropertyStore))
                        return (IDictionary<string, object>)_Serializer.ReadObject(stream);
                }
            });

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                var copy = new Dictionary<string, object>(properties);
                return Task.Run(() =>
                {
                    lock (_Serializer)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(PropertyStore));
                        using (var stream = File.Create(PropertyStore))
                            _Serializer.WriteObject(stream, copy);
                    }
                });
            }
        }
    }
}

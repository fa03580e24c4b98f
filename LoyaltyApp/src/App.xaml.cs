using System;
using Akavache;
using LoyaltyApp.Content;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The push-registration id, made from the FCM token.
        /// </summary>
        public static Guid? DeviceGuid { get; set; }

        /// <summary>
        /// Screen size and status bar height in device-independent units, set by the Android head.
        /// </summary>
        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static int StatusBarHeight { get; set; }

        /// <summary>
        /// A navigation from a notification that started the app; run once the main page shows.
        /// </summary>
        public static Action AfterInitializationAction { get; set; }

        public App()
        {
            InitializeComponent();

            AppCenter.Start(typeof(Crashes));
            BlobCache.ApplicationName = "LoyaltyApp";
            // Nothing the start-up scan registers provides the cache's file system.
            TinyIoCContainer.Current.Register<IFilesystemProvider>(new SimpleFilesystemProvider());

            MainPage = new LoadingPage();
        }
    }
}

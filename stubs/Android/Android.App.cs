// Stand-in for Mono.Android's Android.App: the activity start as the system does it, services,
// notifications with their tray, pending intents and the process importance.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        /// <summary>
        /// The application context.
        /// </summary>
        public static Context Context { get; } = new Application();
    }

    public class Service : Context
    {
    }

    public class Activity : Context
    {
        /// <summary>
        /// The activity on top of the app's task; null before the first start.
        /// </summary>
        internal static Activity _Top;

        bool _Stopped = true;

        public Intent Intent { get; set; }

        internal static bool InForeground => _Top != null && !_Top._Stopped;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// From Android 12 back on the task's root activity moves the task to the background
        /// and keeps the activity.
        /// </summary>
        public virtual void OnBackPressed() => MoveTaskToBack(true);

        public bool MoveTaskToBack(bool nonRoot)
        {
            Stop();
            return true;
        }

        public void Finish()
        {
            Stop();
            if (_Top == this)
                _Top = null;
        }

        void Stop()
        {
            if (!_Stopped)
            {
                _Stopped = true;
                OnPause();
            }
        }

        /// <summary>
        /// A SingleTop activity on top of the task gets the intent through OnNewIntent; otherwise
        /// the activity the intent names is created. Either way it then comes to the foreground.
        /// </summary>
        internal static void Start(Intent intent)
        {
            var activity = _Top;
            if (activity?.GetType() == intent.Component && intent.Component.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
                activity.OnNewIntent(intent);
            else
            {
                activity?.Finish();
                activity = _Top = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                activity.OnCreate(null);
            }
            if (activity._Stopped)
            {
                activity._Stopped = false;
                activity.OnResume();
            }
        }
    }

    /// <summary>
    /// The system keeps a pending intent until it is cancelled, across the app's process: asked
    /// again for the same request code and activity, it hands back the one it keeps, with its old
    /// extras unless UpdateCurrent gives it the new ones. A OneShot one is cancelled once sent.
    /// </summary>
    public sealed class PendingIntent
    {
        static readonly List<PendingIntent> _Kept = new List<PendingIntent>();

        readonly int _RequestCode;
        readonly PendingIntentFlags _Flags;
        Intent _Intent;

        PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            (_RequestCode, _Intent, _Flags) = (requestCode, intent, flags);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_Kept)
            {
                var kept = _Kept.Find(p => p._RequestCode == requestCode && p._Intent.Component == intent.Component);
                if (kept == null)
                    _Kept.Add(kept = new PendingIntent(requestCode, intent, flags));
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    kept._Intent = intent;
                return kept;
            }
        }

        public void Send()
        {
            if (_Flags.HasFlag(PendingIntentFlags.OneShot))
                lock (_Kept)
                    _Kept.Remove(this);
            Activity.Start(_Intent);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000
    }

    public sealed class Notification
    {
        internal string ChannelId;
        internal string Title;
        internal string Text;
        internal int SmallIcon;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;
    }

    public sealed class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    /// <summary>
    /// Keeps the channels the app created and the notifications in the tray, newest last.
    /// </summary>
    public sealed class NotificationManager
    {
        static readonly NotificationManager _Instance = new NotificationManager();

        internal readonly HashSet<string> _Channels = new HashSet<string>();
        internal readonly List<KeyValuePair<int, Notification>> _Tray = new List<KeyValuePair<int, Notification>>();

        public static NotificationManager FromContext(Context context) => _Instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_Tray)
                _Channels.Add(channel.Id);
        }

        /// <summary>
        /// Shows the notification, replacing one with the same id. From Android 8.0 a notification
        /// on a channel the app never created is dropped.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (notification.SmallIcon == 0)
                throw new ArgumentException("Invalid notification (no valid small icon): " + notification.Title);
            lock (_Tray)
            {
                if (_Channels.Contains(notification.ChannelId))
                {
                    _Tray.RemoveAll(shown => shown.Key == id);
                    _Tray.Add(new KeyValuePair<int, Notification>(id, notification));
                }
                else
                    Log.Error("NotificationService", "No Channel found for channelId=" + notification.ChannelId);
            }
        }
    }

    public class ActivityManager
    {
        public class RunningAppProcessInfo
        {
            public Importance Importance { get; set; }
        }

        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            outState.Importance = Activity.InForeground ? Importance.Foreground : Importance.Background;
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Background = 400
    }
}

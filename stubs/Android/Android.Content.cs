// Stand-in for Mono.Android's Android.Content (Context, Intent), Android.Content.Res (Resources) and
// Android.Util (Log, DisplayMetrics): the members the app calls.
using System;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract class Context
    {
        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// Starts the activity the intent names, as the system does.
        /// </summary>
        public void StartActivity(Intent intent) => Android.App.Activity.Start(intent);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>
        /// The activity class this intent starts.
        /// </summary>
        internal Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Bundle())).PutString(name, value);
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000
    }
}

namespace Android.Content.Res
{
    public sealed class Resources
    {
        /// <summary>
        /// System dimensions: their names, and their sizes in pixels. Their ids start at 0x1050000.
        /// </summary>
        static readonly string[] _DimenNames = { "status_bar_height" };
        static readonly int[] _DimenPixels = { 66 };

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var index = defType == "dimen" && defPackage == "android" ? Array.IndexOf(_DimenNames, name) : -1;
            return index < 0 ? 0 : 0x1050000 + index;
        }

        public int GetDimensionPixelSize(int id)
        {
            if (id < 0x1050000 || id >= 0x1050000 + _DimenPixels.Length)
                throw new ArgumentException("Resource ID #0x" + id.ToString("x") + " not found.");
            return _DimenPixels[id - 0x1050000];
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// The phone's screen: 1080 x 2340 pixels at 2.75 pixels per dp.
    /// </summary>
    public sealed class DisplayMetrics
    {
        public int WidthPixels => 1080;
        public int HeightPixels => 2340;
        public float Density => 2.75f;
    }

    /// <summary>
    /// Writes to the log (here the console) as logcat shows it.
    /// </summary>
    public static class Log
    {
        public static int Error(string tag, string msg) => Write('E', tag, msg);

        public static int Info(string tag, string msg) => Write('I', tag, msg);

        static int Write(char priority, string tag, string msg)
        {
            Console.WriteLine(priority + "/" + tag + ": " + msg);
            return msg.Length;
        }
    }
}

// Stand-in for Mono.Android's Android.OS (Looper, Handler, Bundle, Build) and Android.Runtime.ResourceIdManager.
// The device prepares the main looper on its main thread and runs Loop there.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    /// <summary>
    /// A thread's message queue. The main thread's async continuations come back through it too.
    /// </summary>
    public sealed class Looper
    {
        readonly Queue<Action> _Queue = new Queue<Action>();
        Thread _Thread;

        public static Looper MainLooper { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == _Thread;

        public static void PrepareMainLooper()
        {
            if (MainLooper != null)
                throw new InvalidOperationException("The main Looper has already been prepared.");
            MainLooper = new Looper { _Thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new LooperContext(MainLooper));
        }

        /// <summary>
        /// Runs the main looper's messages for good. An exception thrown by a message ends the loop.
        /// </summary>
        public static void Loop()
        {
            var looper = MainLooper;
            if (looper?.IsCurrentThread != true)
                throw new InvalidOperationException("No Looper; Looper.PrepareMainLooper() wasn't called on this thread.");
            while (true)
            {
                Action action;
                lock (looper._Queue)
                {
                    while (looper._Queue.Count == 0)
                        Monitor.Wait(looper._Queue);
                    action = looper._Queue.Dequeue();
                }
                action();
            }
        }

        internal bool Enqueue(Action action)
        {
            lock (_Queue)
            {
                _Queue.Enqueue(action);
                Monitor.PulseAll(_Queue);
                return true;
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper _Looper;

            public LooperContext(Looper looper) { _Looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => _Looper.Enqueue(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>
    /// Posts actions to a looper's queue.
    /// </summary>
    public class Handler : IDisposable
    {
        readonly Looper _Looper;

        public Handler(Looper looper)
        {
            _Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool Post(Action action) => _Looper.Enqueue(action);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => _Looper.Enqueue(action));
            return true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// String extras, as an Intent carries them.
    /// </summary>
    public sealed class Bundle
    {
        readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public ICollection<string> KeySet() => _Values.Keys;

        public string GetString(string key) => _Values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => _Values[key] = value;
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The phone runs Android 12.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// An Android build rewrites library resource ids here at start; the ids this app
        /// compiles in are final, so there is nothing to rewrite.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

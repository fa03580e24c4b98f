/*
 * Times a scope and reports it through CustomDebug, so it is meant for a using block. Construction
 * writes a START line, Log writes intermediate lines, and Dispose writes an END line and publishes
 * the elapsed time. Timing only happens when a debugger is attached at construction. Otherwise no
 * stopwatch exists and every later call does nothing.
 */
using System;
using System.Diagnostics;

namespace MelreVio.App.Core.CustomDebugging
{
    public class StopwatchDebugger : IDisposable
    {
        Stopwatch _stopwatch = null;

        private string _Class { get; set; }
        private string _Method { get; set; }
        private string _ContextMessage { get; set; }

        public StopwatchDebugger(string className, string methodName, string contextMessage)
        {
            _Class = className;
            _Method = methodName;
            _ContextMessage = contextMessage;

            // Whether the stopwatch exists is decided once here, so attaching a debugger later
            // never starts timing for this instance.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                _stopwatch = Stopwatch.StartNew();
                
                CustomDebug.WriteLine("(START)" + this._ContextMessage, _Class, _Method, _stopwatch.ElapsedMilliseconds);
            }
        }

        public void Log(string context)
        {
            if (_stopwatch != null && System.Diagnostics.Debugger.IsAttached)
            {
                CustomDebug.WriteLine("(LOG)" + this._ContextMessage + " | " + context, _Class, _Method, _stopwatch.ElapsedMilliseconds);
            }
        }

        public void Dispose()
        {
            if (_stopwatch != null)
            {
                _stopwatch.Stop();

                if (System.Diagnostics.Debugger.IsAttached)
                {
                    CustomDebug.WriteLine("(END)" + this._ContextMessage, _Class, _Method, _stopwatch.ElapsedMilliseconds);
                }

                CustomDebug.PublishLog("TEST", $"{_Class}.{_Method}", $"{this._ContextMessage}", _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}

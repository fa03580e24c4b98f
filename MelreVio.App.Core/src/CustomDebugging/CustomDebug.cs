/*
 * Holds one optional process-wide ICustomDebugger in static state and forwards debug lines and log
 * events to it. While no debugger is set, every forwarding call returns without effect.
 * StopwatchDebugger is one caller of these forwarders.
 */
using System;
using System.Collections.Generic;

namespace MelreVio.App.Core.CustomDebugging
{
    public static class CustomDebug
    {
        /// <summary>
        /// IsTestDepartment only asks whether an id is present, using a linear search of this list
        /// on each call.
        /// </summary>
        private static List<int> _TestDepartmentIds = new List<int>
        {
            1767, 1523, 1524, 1117, 2141, 2154, 852, 1058, 1067, 1070, 1726, 1771, 1767, 725, 44
        };
        public static bool IsTestDepartment(int departmentId)
        {
            return _TestDepartmentIds.Contains(departmentId);
        }

        #region Debugging code
        private static ICustomDebugger Debugger { get; set; }

        /// <summary>
        /// Replaces any debugger already set, so later WriteLine and PublishLog calls go to the new
        /// one until StopCustomDebugging clears it.
        /// </summary>
        public static void StartCustomDebugging(ICustomDebugger debugger)
        {
            CustomDebug.Debugger = debugger;
        }

        public static void StopCustomDebugging()
        {
            CustomDebug.Debugger = null;
        }

        public static void WriteLine(string description, string className = null, string methodName = null, long? milisecondsElapsed = null)
        {
            if (Debugger == null) return;
            Debugger.WriteLine(description, className, methodName, milisecondsElapsed);
        }

        public static void PublishLog(string eventIdentifier, string action, string description, long milisecondsElapsed)
        {
            if (Debugger == null) return;
            Debugger.PublishLog(eventIdentifier, action, description, milisecondsElapsed);
        }
        #endregion
    }
}

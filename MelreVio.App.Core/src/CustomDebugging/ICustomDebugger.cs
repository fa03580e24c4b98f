/*
 * Receives the debug lines and log events that CustomDebug forwards once an implementation is
 * registered.
 */
namespace MelreVio.App.Core.CustomDebugging
{
    public interface ICustomDebugger
    {
        void WriteLine(string description, string className = null, string methodName = null, long? milisecondsElapsed = null);

        void PublishLog(string eventIdentifier, string action, string description, long milisecondsElapsed);
    }
}

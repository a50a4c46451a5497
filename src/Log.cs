/*
 * Static wrapper that sends messages at each severity to one BepInEx log source. Init must run
 * before any other member, since each method forwards to the stored source without checking it.
 */
namespace TF2MedicMod
{
    internal static class Log
    {
        internal static BepInEx.Logging.ManualLogSource _logSource;

        internal static void Init(BepInEx.Logging.ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        internal static void Debug(object data) => _logSource.LogDebug(data);
        internal static void Error(object data) => _logSource.LogError(data);
        internal static void Fatal(object data) => _logSource.LogFatal(data);
        internal static void Info(object data) => _logSource.LogInfo(data);
        internal static void Message(object data) => _logSource.LogMessage(data);
        internal static void Warning(object data) => _logSource.LogWarning(data);
    }
}

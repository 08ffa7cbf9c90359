// Stand-in for Unity's Crash Reporting package (UnityEngine.CrashLog.CrashReporting): there is no crash
// service here, so the start-up call is written to the log, one line naming the SDK and its parameters.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string appId, string version, string userId)
        {
            Debug.Log("CrashReporting: Init app " + appId + ", version " + version + ", user " + userId);
        }
    }
}

/*
 * Extension methods let any MonoBehaviour send analytics events, views and user actions through
 * the shared config's client; the receiver itself is unused. Because they sit in the UnityEngine
 * namespace, they are available wherever that namespace is imported.
 */
namespace UnityEngine
{
    public static class LogExtensions
    {
        public static void LogEvent(this MonoBehaviour self, string eventName, params string[] eventParams)
        {
            // global:: picks the top-level SharedConfig, so no type of that name inside
            // UnityEngine can shadow it.
            global::SharedConfig.Instance.FMP.LogEvent(eventName, eventParams);
        }

        public static void LogView(this MonoBehaviour self, params string[] eventParams)
        {
            global::SharedConfig.Instance.FMP.LogView(eventParams);
        }

        public static void LogUserAction(this MonoBehaviour self, params string[] eventParams)
        {
            global::SharedConfig.Instance.FMP.LogUserAction(eventParams);
        }
    }
}

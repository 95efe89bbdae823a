// Stand-in for Fabric Answers (Crashlytics analytics): events are written to the console.
using System.Collections.Generic;
using System.Linq;

namespace Fabric
{
    /// <summary>
    /// Keeps the namespace Fabric non-empty (the game imports it).
    /// </summary>
    public static class FabricInfo
    {
        public const string Kit = "Answers";
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Write(eventName, customAttributes);
        }

        public static void LogLogin(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Write("Login method=" + method + " success=" + success, customAttributes);
        }

        static void Write(string strEvent, Dictionary<string, object> attrs)
        {
            string strAttrs = attrs == null ? "" : " {" + string.Join(", ", attrs.Select(kv => kv.Key + "=" + kv.Value)) + "}";
            System.Console.WriteLine("[Answers] " + strEvent + strAttrs);
        }
    }
}

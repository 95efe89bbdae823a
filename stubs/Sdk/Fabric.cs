// Stand-in for Fabric Answers (Crashlytics analytics): events are written to the console.
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        /// <summary>
        /// Nothing reaches the Answers service here, unlike the real SDK, which uploads each event.
        /// </summary>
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
            string strAttrs = attrs == null ? "" : " {" + UnityEngine.StandIn.Join(attrs) + "}";
            System.Console.WriteLine("[Answers] " + strEvent + strAttrs);
        }
    }
}

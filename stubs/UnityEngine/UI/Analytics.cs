// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are written to the console.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, null);
        }

        /// <summary>
        /// Returns void in this stub; Unity's version returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string strData = eventData == null ? "" : StandIn.Join(eventData);
            System.Console.WriteLine("[Analytics] " + customEventName + (strData.Length > 0 ? " {" + strData + "}" : ""));
        }
    }
}

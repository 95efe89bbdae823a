// Helper of the SDK stand-ins (ads, billing, sign-in, analytics): runs a callback once on the next EngineHost frame, as an SDK answers asynchronously; formats event data for the console.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class StandIn
    {
        /// <summary>
        /// A callback whose frame finds the clock behind the time it was asked at (EngineHost.Reset came between) is dropped.
        /// </summary>
        public static void NextFrame(System.Action action)
        {
            float fAsked = Time.time;
            System.Action hook = null;
            hook = () =>
            {
                EngineHost.OnFrame -= hook;
                if (Time.time >= fAsked)
                {
                    action();
                }
            };
            EngineHost.OnFrame += hook;
        }

        /// <summary>
        /// "key=value, ..." of an event's data.
        /// </summary>
        public static string Join(IEnumerable<KeyValuePair<string, object>> values)
        {
            return string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}

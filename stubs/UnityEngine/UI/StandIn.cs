// Helper of the SDK stand-ins (ads, billing, sign-in): runs a callback once on the next EngineHost frame, as an SDK answers asynchronously.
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
    }
}

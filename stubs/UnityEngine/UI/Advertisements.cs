// Stand-in for Unity Ads (UnityEngine.Advertisements, legacy API): no ad is ever shown; it reports a finished ad only when a test sets TestResult, which only the tests' assembly sees.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Test setter: the result every Show reports. Failed (the default) also makes IsReady false.
        /// </summary>
        internal static ShowResult TestResult = ShowResult.Failed;

        public static bool IsReady(string placementId)
        {
            return TestResult != ShowResult.Failed;
        }

        /// <summary>
        /// The "ad" runs until the next frame, which then reports its result.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = TestResult;
            System.Console.WriteLine("[Ads] show " + placementId + " -> " + result);
            StandIn.NextFrame(() =>
            {
                if (showOptions != null && showOptions.resultCallback != null)
                {
                    showOptions.resultCallback(result);
                }
            });
        }
    }
}

// Stand-in for Unity Ads (no ad service is reachable here): no ad is ever ready, and asking to show one answers
// through the callback that none was shown.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() { return false; }

        public static void Show(ShowOptions options)
        {
            options?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}

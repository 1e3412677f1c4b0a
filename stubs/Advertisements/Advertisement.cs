// Stand-in for Unity Ads (no ad service is reachable here): asking to show an ad answers through the callback that
// none was shown.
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
        public static void Show(ShowOptions options)
        {
            options?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}

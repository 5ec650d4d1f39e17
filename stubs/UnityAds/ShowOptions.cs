// Stand-in for Unity Ads (UnityEngine.Advertisements.ShowOptions): the callback that is told how a view ended.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }
}

using UnityEngine;

namespace SyreVik.UI
{
    /// <summary>
    /// Strategy that creates anchor transforms. UIAnchorCreator reparents, rescales and repositions
    /// whatever it returns.
    /// </summary>
    public abstract class UIBaseAnchor
    {
        public abstract Transform CreateAnchor(string anchorName, Camera targetCamera);
    }
}

// Stand-in for the EleckTek pause asset (EleckTek.PauseTypes): the types a PauseController is set up with.
using UnityEngine;

namespace EleckTek
{
    public class PauseTypes
    {
        public enum ActiveFilterMask
        {
            UI
        }

        public class GameObjectAttributes
        {
            public enum PausingAffects
            {
                movement
            }

            public GameObject gameObject;
            public PausingAffects affects;
        }
    }
}

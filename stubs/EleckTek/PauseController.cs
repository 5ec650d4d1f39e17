// Stand-in for the EleckTek pause asset (EleckTek.PauseController): holds the objects to pause; as movement is not simulated, the pause protocol only records whether it is active.
using System.Collections.Generic;
using UnityEngine;

namespace EleckTek
{
    public class PauseController : MonoBehaviour
    {
        public PauseTypes.ActiveFilterMask activeFilterMask;
        public List<PauseTypes.GameObjectAttributes> gameObjectAttributes;

        public bool isPaused { get; private set; }

        public void ActivatePauseProtocol()
        {
            isPaused = true;
        }

        public void DeactivatePauseProtocol()
        {
            isPaused = false;
        }
    }
}

using UnityEngine;

namespace SyreVik.Framework
{
    /// <summary>
    /// Base of the managers that GameManager.GetFramework creates and keeps across scenes.
    /// </summary>
    public class GameFramework : MonoBehaviour
    {
    }
}

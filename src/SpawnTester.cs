using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

public class SpawnTester : MonoBehaviour
{
    public SpawnData Data;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Spawns only in play mode, using this transform for both bone and sprite variants.
    /// </summary>
    public void Spawn()
    {
        if (Application.isPlaying == true)
        {
            TriggerSpawner.DoSpawn("SpawnTester", Data, transform);
        }
    }
}

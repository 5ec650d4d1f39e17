/*
 * Removes a particle effect's GameObject once every particle system on it and under it has
 * finished. Start caches both sets of systems. With AutoDestroy set, it also schedules
 * StopEmission after Duraction seconds through AlarmTimer. Update checks each frame and destroys
 * the object when no system is alive, whether or not AutoDestroy is set.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public bool AutoDestroy;

    public float Duraction;

    private ParticleSystem[] _allPsSelf;

    private ParticleSystem[] _allPsChildren;

    // Use this for initialization
    void Start()
    {
        _allPsSelf = GetComponents<ParticleSystem>();
        // GetComponentsInChildren also returns systems on this object itself, so those systems
        // appear in both arrays.
        _allPsChildren = GetComponentsInChildren<ParticleSystem>();

        if (AutoDestroy)
        {
            SyreVik.Util.AlarmTimer.GetTimer(gameObject).StartTimer(Duraction, StopEmission);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If there are no particle systems at all, both checks pass and the object is destroyed on
        // the first frame.
        if (CheckAllParticleFinished() == false)
            return;

        DestroySelf();
    }

    public void StopEmission()
    {
        StopEmission(_allPsSelf);
        StopEmission(_allPsChildren);
    }

    public static void StopEmission(ParticleSystem[] inPsList)
    {
        if (inPsList == null)
            return;

        for (int i = 0; i < inPsList.Length; ++i)
        {
            ParticleSystem ps = inPsList[i];
            if (ps != null)
            {
                // Only new emission stops. Live particles play out, IsAlive then turns false, and
                // Update destroys the object.
                ps.enableEmission = false;
            }
        }
    }

    void DestroySelf()
    {
        GameObject.Destroy(gameObject);
    }

    public bool CheckAllParticleFinished()
    {
        return CheckAllParticleFinished(_allPsSelf) && CheckAllParticleFinished(_allPsChildren);
    }

    public static bool CheckAllParticleFinished(ParticleSystem[] inPsList)
    {
        // A missing array counts as finished, and null entries are skipped.
        if (inPsList == null)
            return true;

        for (int i = 0, max = inPsList.Length; i < max; ++i)
        {
            if (inPsList[i] != null && inPsList[i].IsAlive() == true)
            {
                return false;
            }
        }

        return true;
    }
}

/*
 * Empty MonoBehaviour: its Start and Update hooks do nothing.
 */
using UnityEngine;
public class MapManager : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}

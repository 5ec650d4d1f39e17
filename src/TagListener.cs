/*
 * A serializable pairing of an animation trigger tag with the spawns to create when that tag
 * fires.
 */
using System.Collections.Generic;

[System.Serializable]
public class TagListener
{
    public string TagName;

    public List<SpawnData> Spawners;
}

/*
 * A one-shot sound trigger. As soon as the object wakes, it plays SoundName either as an effect on
 * SoundChannel or as music with LoopMusic, then destroys its own GameObject.
 */
using UnityEngine;
using SyreVik.Framework;

public class SoundController : MonoBehaviour
{
    public enum ESoundType
    {
        SoundEffect,
        Music
    }

    public ESoundType Type;

    public string SoundName;
    public int SoundChannel
    {
        get;
        set;
    }

    public bool LoopMusic
    {
        get;
        set;
    }

    private void Awake()
    {
        if (Type == ESoundType.SoundEffect)
        {
            GameManager.GetFramework<AudioPlayer>().PlayAudio(SoundChannel, SoundName);
        }
        else
        {
            GameManager.GetFramework<AudioPlayer>().PlayMusic(SoundName, LoopMusic);
        }

        // Destroyed right after playing, so the object does not outlive its Awake.
        GameObject.Destroy(gameObject);
    }

}

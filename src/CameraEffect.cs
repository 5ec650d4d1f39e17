/*
 * Toggles the ghost screen effect; both methods switch the same single object.
 */
using UnityEngine;

//遊戲鏡頭上的畫面效果
public class CameraEffect : MonoBehaviour
{
    //鬼魂模式 (不死戰士技能) 的畫面效果
    public GameObject GhostEffect;

    public void Ghost(bool inActive)
    {
        GhostEffect.SetActive(inActive);
    }

    public void AllEffectActive(bool inActive)
    {
        GhostEffect.SetActive(inActive);
    }
}

/*
 * Enables a menu button only when the player's level reaches UnlockLevel and shows a lock overlay
 * otherwise; the label always shows the unlock level.
 */
using UnityEngine;
using SyreVik.Framework;
using Player;
using UnityEngine.UI;
using SyreVik.Localization;
using SyreVik.UUI;

public class MainFunctionLockUI : MonoBehaviour
{
    public int UnlockLevel;
    public GameObject LockObject;
    public Text LockText;
    public Button Button;
    public void CheckUnlock()
    {
        var player = GameManager.GetFramework<PlayerManager>().PlayerInfo;

        // curlock is true when the button is unlocked; with UnlockLevel 5, a level 4 player gets a
        // disabled button and the lock shown.
        bool curlock = player.Level >= UnlockLevel;
        Button.interactable = curlock;
        LockObject.gameObject.SetActive(!curlock);
        UICommon.SetLabel(LockText, string.Format("LEVEL_UNLOCK".Localize(), UnlockLevel));
    }
}

/*
 * Drives a boss status panel that shows a tracked monster's name, level and HP, plus an optional
 * countdown bar. Every entry point is static and fetches the one panel instance from CanvasControl
 * by the resource path in Name, so callers never hold a reference to it. SetEnemy stores the
 * enemy's block and starts a per-frame coroutine that mirrors HP until that block holds nothing.
 * SetTime updates the timer part on its own, and Reset stops the coroutine and hides every part.
 * The HP coroutine hides the panel when it finishes only if the timer part is not showing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BossHUD : SyreVik.UUI.BaseUiPanel
{
    public Slider HPSlider;

    public Text HPText;

    public Slider TimeSlider;

    public Text TimeText;

    public Text NameText;

    public GameObject MonsterHPRoot;

    public GameObject TimeRoot;

    /// <summary>
    /// The block the tracked enemy stands on. HP is read through its HoldControl each frame, so the
    /// panel follows whatever occupies this block.
    /// </summary>
    private Block MonsterBlock;

    public static string Name = "UIPrefabs/BOSSHUD/bossHUD";

    public static BaseRoleControl GetNowEnemy()
    {
        BossHUD theLogic = SyreVik.UUI.CanvasControl.Instance.GetPanel<BossHUD>(Name, true);
        // Returns null before SetEnemy has set a block, or once the block's holder is gone.
        if (theLogic.MonsterBlock != null)
        {
            return theLogic.MonsterBlock.HoldControl;
        }
        return null;
    }

    public static void SetTime(float inNowTime, float inTotalTime)
    {
        BossHUD theLogic = SyreVik.UUI.CanvasControl.Instance.GetPanel<BossHUD>(Name, true);
        theLogic.gameObject.SetActive(true);
        theLogic.TimeRoot.SetActive(true);
        theLogic.TimeText.text = string.Format("{0:0.00}", inNowTime);
        // The fraction passed in drives the slider: 7.5 of 30 shows "7.50" and sets the slider to
        // 0.25.
        theLogic.TimeSlider.value = inNowTime / inTotalTime;
    }

    public static void SetEnemy(BaseRoleControl inEnemy)
    {
        BossHUD theLogic = SyreVik.UUI.CanvasControl.Instance.GetPanel<BossHUD>(Name, true);
        theLogic.gameObject.SetActive(true);
        theLogic.MonsterBlock = inEnemy.OwnerBlock;
        theLogic.MonsterHPRoot.SetActive(true);
        // The coroutine runs on this panel, so Reset's StopAllCoroutines or deactivating the panel
        // ends it.
        theLogic.StartCoroutine(theLogic.PrcoessMonster());
    }

    public static void Reset()
    {
        Debug.Log("Boss HUD Reset");
        BossHUD theLogic = SyreVik.UUI.CanvasControl.Instance.GetPanel<BossHUD>(Name, true);
        // Stopping first keeps a running HP loop from showing parts again after they are hidden.
        theLogic.StopAllCoroutines();
        theLogic.gameObject.SetActive(false);
        theLogic.TimeRoot.SetActive(false);
        theLogic.MonsterHPRoot.SetActive(false);
    }

	void Start()
    {
	}

    private IEnumerator PrcoessMonster()
    {

        // With nothing to track, the HP loop never starts and the name text is left unchanged.
        if (MonsterBlock == null || MonsterBlock.HoldControl == null)
        {
            Debug.Log("ProcessMonster break.");
            if (MonsterBlock == null)
            {
                Debug.Log("MonsterBlock is null");
            }
            else if (MonsterBlock.HoldControl == null)
            {
                Debug.Log("MonsterBlock.HoldControl == null");
            }
            yield break;
        }

        // The name comes from the localization key "MONSTER_" plus the table ID, followed by the
        // level. For example, ID 12 at level 5 shows the text for "MONSTER_12" and then "  LV:5".
        NameText.text = SyreVik.Localization.MilloLocalization.instance.Get("MONSTER_" + MonsterBlock.HoldControl.MonsterTableData.ID) 
                + "  LV:" + MonsterBlock.HoldControl.MonsterTableData.Lv;
        // Polls once per frame until the block no longer holds a controller, which is how the HUD
        // notices the monster is gone.
        while (MonsterBlock.HoldControl != null)
        {
            HPText.text = MonsterBlock.HoldControl.Hp.ToString();
            // Both values are cast to float so the ratio is not cut short by integer division: 250
            // of 1000 gives 0.25.
            HPSlider.value = (float)MonsterBlock.HoldControl.Hp / (float)MonsterBlock.HoldControl.MaxHp;
            yield return new WaitForEndOfFrame();
        }
        
        MonsterHPRoot.SetActive(false);

        // A timer that is still showing keeps the panel visible after the HP part is hidden.
        if (!TimeRoot.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }

}

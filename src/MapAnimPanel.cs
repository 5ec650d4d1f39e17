/*
 * Plays map announcement animations on one UI panel. The static PlayAnim shows the panel through
 * CanvasControl and restarts the child object chosen by MapAnimEnum. HideAnim and DisableAnim
 * switch single children off, while Close and HideAll switch them all off and hide the panel. Each
 * animation restarts by deactivating and then reactivating its object, so it is enabled again even
 * if it was already active.
 */
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Localization;

public class MapAnimPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/MapAnimPanel";
    public enum MapAnimEnum
    {
        FIGHT_START,//战斗开始
        DISTANCE,//距离增加
        BOSS_APPEAR,//BOSS出现
        BOSS_DEAD,//BOSS死亡
        STAMINA_WARNING,//体力不足警报
    }

    public GameObject FightStartAnim;
    public GameObject DistanceAnim;
    public Text DistanceText;
    public GameObject BossAppearAnim;
    public GameObject BossDeadAnim;
    public GameObject StaminaWarningAnim;

    public static void PlayAnim(MapAnimEnum inAnimEnum)
    {
        PlayAnim(inAnimEnum, null);
    }

    public static void PlayAnim(MapAnimEnum inAnimEnum, object inData)
    {
        // The panel is shown before dispatch. inData is read only by the DISTANCE case.
        MapAnimPanel animPanel = CanvasControl.Instance.ShowPanel<MapAnimPanel>(Name);

        if(inAnimEnum == MapAnimEnum.FIGHT_START)
        animPanel.ShowFightStartAnim(inData);

        if(inAnimEnum == MapAnimEnum.DISTANCE)
            animPanel.ShowDistanceAnim(inData);

        else if (inAnimEnum == MapAnimEnum.BOSS_APPEAR)
            animPanel.ShowBossAppearAnim(inData);

        else if (inAnimEnum == MapAnimEnum.BOSS_DEAD)
            animPanel.ShowBossDeadAnim(inData);

        else if (inAnimEnum == MapAnimEnum.STAMINA_WARNING)
            animPanel.ShowStaminaWarningAnim(inData);
    }

    public static void HideAnim(MapAnimEnum inAnimEnum)
    {
        // Does nothing when the panel cannot be found, so hiding never creates the panel.
        MapAnimPanel mapAnimPanel = CanvasControl.Instance.GetPanel<MapAnimPanel>(Name, true);

        if (mapAnimPanel == null)
        {
            return;
        }

        mapAnimPanel.DisableAnim(inAnimEnum);
    }

    public void ShowFightStartAnim(object inData)
    {
        if (FightStartAnim == null)
        {
            Debug.LogWarning("FightStartAnim is null");
            return;
        }
        FightStartAnim.SetActive(false);
        FightStartAnim.SetActive(true);
    }

    public void ShowDistanceAnim(object inData)
    {
        if (this.DistanceAnim == null)
        {
            Debug.LogWarning("DistanceAnim is null");
            return;
        }
        
        // inData must be a boxed int; null or any other type throws here. The value fills the
        // localized BREAKTHROUGH format string, and a sound plays.
        int value = (int)inData;
        UICommon.SetLabel(DistanceText, string.Format(WelviraLocalization.instance.Get("BREAKTHROUGH"), value));
        UISound.Play(3, "rrd_new_distance");
        this.DistanceAnim.SetActive(false);
        this.DistanceAnim.SetActive(true);
    }

    public void ShowBossAppearAnim(object inData)
    {
        if (BossAppearAnim == null)
        {
            Debug.LogWarning("BossAppearAnim is null");
            return;
        }
        BossAppearAnim.SetActive(false);
        BossAppearAnim.SetActive(true);
    }

    public void ShowBossDeadAnim(object inData)
    {
        if(BossDeadAnim == null)
        {
            Debug.LogWarning("BossDeadAnim is null");
            return;
        }
        BossDeadAnim.SetActive(false);
        BossDeadAnim.SetActive(true);
    }

    public void ShowStaminaWarningAnim(object inData)
    {
        if(StaminaWarningAnim == null)
        {
            Debug.LogWarning("StaminaWarningAnim is null");
            return;
        }

        // Restarts only when it is not already showing, so repeated warnings do not restart a
        // running one.
        if (StaminaWarningAnim.activeSelf == false)
        {
            StaminaWarningAnim.SetActive(false);
            StaminaWarningAnim.SetActive(true);
        }
    }

    public void DisableAnim(MapAnimEnum inAnimEnum)
    {
        if (inAnimEnum == MapAnimEnum.FIGHT_START)
        {
            DisableAnim(FightStartAnim);
        }
        else if (inAnimEnum == MapAnimEnum.DISTANCE)
            DisableAnim(DistanceAnim);

        else if (inAnimEnum == MapAnimEnum.BOSS_APPEAR)
            DisableAnim(BossAppearAnim);

        else if (inAnimEnum == MapAnimEnum.BOSS_DEAD)
            DisableAnim(BossDeadAnim);

        else if (inAnimEnum == MapAnimEnum.STAMINA_WARNING)
            DisableAnim(StaminaWarningAnim);
    }

    public void DisableAnim(GameObject inAnim)
    {
        if(inAnim != null)
        {
            inAnim.SetActive(false);
        }
    }

    public static void Close()
    {
        MapAnimPanel mapAnimPanel = CanvasControl.Instance.GetPanel<MapAnimPanel>(Name, true);

        if(mapAnimPanel != null)
        {
            mapAnimPanel.HideAll();
        }
    }

    /// <summary>
    /// Deactivates every animation child before hiding the panel object itself.
    /// </summary>
    public void HideAll()
    {
        DisableAnim(FightStartAnim);
        DisableAnim(DistanceAnim);
        DisableAnim(BossAppearAnim);
        DisableAnim(BossDeadAnim);
        DisableAnim(StaminaWarningAnim);
        gameObject.SetActive(false);
    }

}

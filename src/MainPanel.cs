/*
 * Runs the main menu panel: it plays the entry animation and background music, opens the other
 * panels from button handlers, and fills a stage with a random sample of the player's role models
 * that walk about. Unity calls OnEnable before Start, so the first role display waits until Start
 * has collected the RoleIconUI children. The static _isFirstEntry flag picks the full or short
 * intro animation, blocks the music check, and gates the daily login flow. It stays true until
 * OnShowAnimationEnd runs once. Player level events and each enable re-run the unlock checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pvp;
using Evvovex;
using MailSystem;
using Player;
using Main;
using SyreVik;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;
using DailyLogin;
using Shop;
using Quest;
using Prompt;
using Role;
using SyreVik.Localization;
using SyreVik.Framework;
using SyreVik.Util;
using Reward;

public class MainPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/main/MainPanel";

    /// <summary>
    /// Each entry runs its own unlock check whenever the player's level changes and each time the
    /// panel is enabled.
    /// </summary>
    public List<MainFunctionLockUI> FunctionLockUIs;
    public GameObject WalkingRoles;
    public GameObject WalkingRoleButtonPrefab;
    public Image AdBanner;

    private List<RoleIconUI> _roleUIList = new List<RoleIconUI>();
    private UIControl _uIControl;
    /// <summary>
    /// Cleared and rebuilt on every DisplayWalkRoles call, so it only holds the models spawned by
    /// the latest call.
    /// </summary>
    private Dictionary<RoleInfo, WalkingRole> WalkingRoleMap = new Dictionary<RoleInfo, WalkingRole>();

    /// <summary>
    /// Static, so every instance shares it: only the first show in a session plays the full
    /// animation and may trigger daily login.
    /// </summary>
    private static bool _isFirstEntry = true;

    private const string AD_GAME_FB = "adtest01";
    private const string AD_OFFICIAL_FB = "adtest02";

    private void Awake()
    {
        // Paired with the unregister in OnDestroy so the handler is not called after this object
        // is destroyed.
        GameManager.Instance.RegisterEvent("EventPlayerLevelChanaged", this, OnPlayerLevelChanged);
    }

    private void OnDestroy()
    {
        GameManager.Instance.UnRegisterEvent("EventPlayerLevelChanaged", this);
    }

    private void OnPlayerLevelChanged(object inData)
    {
        CheckUiUnlock();
    }

    void Start()
    {
        UnityAdsHelper.Init();

        _uIControl = GetComponentInParent<UIControl>();
        // The button prefab sits in the scene as a hidden template, and DisplayWalkRoles clones
        // one copy per spawned role.
        WalkingRoleButtonPrefab.transform.SetParent(transform, false);
        WalkingRoleButtonPrefab.gameObject.SetActive(false);
        _roleUIList.AddRange(GetComponentsInChildren<RoleIconUI>());
        // The OnEnable call before this returned early because _roleUIList was still empty, so
        // this is the first real display.
        DisplayRoles();
    }

    void OnEnable()
    {
        GameManager.Instance.SendMessage("EventTutorialMainPanelShow");

        CheckBGM();

        Animator animator = GetComponent<Animator>();
        // The "show_full" trigger plays only on the first entry of the session, and every later
        // enable uses the short animation.
        if (_isFirstEntry)
        {
            animator.SetTrigger("show_full");
        }
        else
        {
            animator.SetTrigger("show_shortcut");
        }

        GameManager.GetFramework<MailManager>().RequestMailBoxSync(null);

        Map.Instance.gameObject.SetActive(false);

        DisplayRoles();
        CheckUiUnlock();
        PromptUIPoolQueue.SetActive(true);
    }

    public void CheckUiUnlock()
    {
        foreach (MainFunctionLockUI lockUi in FunctionLockUIs)
        {
            lockUi.CheckUnlock();
        }
    }

    void OnDisable()
    {
        PromptUIPoolQueue.SetActive(false);
        Animator animator = GetComponent<Animator>();
        // Resets the animator so the next OnEnable can fire a show trigger from the default state.
        animator.SetTrigger("default");
    }

    void CheckBGM()
    {
        // Skipped on the first entry. After that, music restarts only when nothing is playing or a
        // clip other than "main" is playing, so a running "main" track keeps going.
        if (_isFirstEntry) return;
        if (GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().PlayingMusicClipName != null)
        {
            if (!GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().PlayingMusicClipName.Equals("main"))
            {
                GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().StopMusic();
                GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().PlayMusic("main", true);
            }
        }
        else
        {
            GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().StopMusic();
            GameManager.GetFramework<SyreVik.Framework.AudioPlayer>().PlayMusic("main", true);
        }
    }

    void DisplayWalkRoles()
    {
        // Children are destroyed from last to first so the loop indices stay valid.
        for (int i = WalkingRoles.transform.childCount -1; i >= 0; i--)
        {
            Destroy(WalkingRoles.transform.GetChild(i).gameObject);
        }

        WalkingRoleMap.Clear();
        List<RoleInfo> roles = GameManager.GetFramework<PlayerManager>().AccountData.Roles;
        // M is decremented before each check, so inside the loop it equals the number of roles not
        // yet looked at, including the current one.
        var M = roles.Count + 1;
        const int N = 12;
        var hadCount = 0;
        foreach (var role in roles)
        {
            M--;
            // Picks up to N roles uniformly from the list in one pass. The chance is (slots left)
            // / (roles left). For example, with 20 roles the first is kept with 12/20 = 0.6. With
            // 5 roles the ratio 12/5 is above 1, so all are kept. Once 12 are counted the ratio
            // drops to zero. hadCount goes up before the null checks below, so a skipped role
            // still uses a slot.
            if (UnityEngine.Random.Range(0.0f, 1.0f) > (float)(N-hadCount) / M) continue;
            hadCount++;
            if (role.RoleLevelTableData.RoleTableData == null)
            {
                continue;
            }

            var roleObj = RoleHelper.LoadRole("Prefabs/Role/" + role.RoleLevelTableData.Model);
            if (roleObj == null)
            {
                continue;
            }

            var rw = roleObj.gameObject.AddComponent<WalkingRole>();
            rw.ID = role.Type;
            WalkingRoleMap[role] = rw;
            roleObj.transform.SetParent(WalkingRoles.transform, false);
            // Each model is placed at a random x inside ±WalkRange on the local line y = 0.
            roleObj.transform.localPosition = new Vector3(
                UnityEngine.Random.Range(-MiscSetting.Instance.WalkRange, MiscSetting.Instance.WalkRange), 0, 0);
            GameObject obj = Instantiate(WalkingRoleButtonPrefab);
            obj.transform.SetParent(roleObj.transform, false);

            Renderer renderer = roleObj.GetComponent<Renderer>();
            // The button is lifted half of the renderer's world-space bounds height above the
            // model's origin.
            obj.transform.localPosition = new Vector3(0.0f, renderer.bounds.size.y * 0.5f, 0.0f);


            // The inverse of the container's x scale undoes its scaling on both axes, so the
            // button keeps its template size.
            float scale = 1.0f / WalkingRoles.transform.localScale.x;
            obj.transform.localScale = new Vector3(scale, scale, 1.0f);
            obj.SetActive(true);
        }

        // The new models must take the panel's sorting settings, or they would not draw in step
        // with the canvas.
        ReSortRoleObject();
    }

    protected override void AfterResorted()
    {
        // A base-class hook. When the panel's canvas ordering changes, the role models are synced
        // again.
        ReSortRoleObject();
    }

    void ReSortRoleObject()
    {
        SkinnedMeshRenderer[] skinnedMeshRenderer = WalkingRoles.GetComponentsInChildren<SkinnedMeshRenderer>();
        Canvas panelCanvas = PanelCanvas;
        foreach (SkinnedMeshRenderer meshRenderer in skinnedMeshRenderer)
        {
            // Gives each skinned mesh the panel canvas's layer, sorting layer and order, so the 3D
            // models are drawn with the panel's UI.
            meshRenderer.gameObject.layer = panelCanvas.gameObject.layer;
            meshRenderer.sortingLayerName = panelCanvas.sortingLayerName;
            meshRenderer.sortingOrder = panelCanvas.sortingOrder;
        }
    }

    public void DisplayRoles()
    {
        // Returns early when called before Start has collected the icon UIs, or before account
        // data exists.
        if (_roleUIList.Count == 0 || GameManager.GetFramework<PlayerManager>().AccountData == null)
        {
            return;
        }

        DisplayWalkRoles();
    }

    public void OpenShop()
    {
        UISound.Button();

        //这里调用SDK程序接口 打开充值页面，付款成功后，SDK 执行返回action
        EvvovexSdk.Purchase((inResult) =>
        {
            // The SDK callback reports success or failure. The currency is refreshed only after
            // the player dismisses the message.
            MessageBox.ShowMessage(string.Empty, MilloLocalization.Localize(inResult ? "PURCHASE_SUCCESS" : "PURCHASE_FAILED"),
                delegate ()
               {
                   GameManager.GetFramework<PlayerManager>().RequestRefreshCurrency();
               });
        });
    }

    public void OpenMineShop()
    {
        UISound.Button();
        MineShopPanel panel = CanvasControl.Instance.ShowPanel<MineShopPanel>(MineShopPanel.Name);
        panel.ShowPage(MineShopPanel.EPage.Menu, null);
    }

    public void OpenSummon()
    {
        UISound.Button();
        CanvasControl.Instance.ShowPanel<SummonPanel>(SummonPanel.Name);
    }

    public void OpenEnhance()
    {
        UISound.Button();
        RolePanel panel = CanvasControl.Instance.ShowPanel<RolePanel>("UIPrefabs/RolePanel");
        // The role picker is given a callback that opens the enhance panel for the chosen role. A
        // null role only logs.
        panel.inSelectCallback = (inRoleIconUI) =>
        {
            if (inRoleIconUI.Role != null)
            {
                Debug.Log("RoleIconUI selected,  Role(" + inRoleIconUI.Role.Type + ") pressed");
                ItemEnhancePanel itemEnhancePanel = CanvasControl.Instance.ShowPanel<ItemEnhancePanel>(ItemEnhancePanel.Name);
                itemEnhancePanel.Refresh(inRoleIconUI.Role);
            }
            else
            {
                Debug.Log("RoleIconUI selected, RoleInfo is null");
            }
        };
        // Refresh takes true here, while OpenRolePanel opens the same prefab with false.
        panel.Refresh(true);
    }

    public void OpenItemPanel()
    {
        UISound.Button();
        ItemPanel itemPanel = CanvasControl.Instance.ShowPanel<ItemPanel>("UIPrefabs/Item/ItemPanel");
        if (itemPanel != null)
        {
            itemPanel.FilterButtonsUI.OnButtonEquipmentClicked();
        }
    }

    public void OpenChaosShrine()
    {
        UISound.Button();
        ChaosShrinePanel panel = CanvasControl.Instance.ShowPanel<ChaosShrinePanel>("UIPrefabs/ChaosShrine/ChaosShrinePanel");
        if (panel != null)
        {
        }
    }

    public void OpenHeroicTrial()
    {
        UISound.Button();
        HeroicTrialPanel panel = CanvasControl.Instance.ShowPanel<HeroicTrialPanel>("UIPrefabs/HeroicTrial/HeroicTrialPanel");
        if (panel != null)
        {
        }
    }

    public void OpenPVPEditor()
    {
        UISound.Button();
        // The PvP panel opens only after the query succeeds. A failure shows an error box and
        // stops.
        GameManager.GetFramework<PvpEditorManager>().RequesstQueryPlayerPvpData(
           (inResult, inResponse) =>
           {
               if (!inResult)
               {
                   MessageBox.ShowMessage("Error", "Query player pvp data failed.", null);
                   return;
               }

               CanvasControl.Instance.ShowPanel<PvpMainPanel>(PvpMainPanel.Name);
           });
    }

    public void OpenMailBoxPanel()
    {
        UISound.Button();
        // The mailbox opens in the sync callback whatever inSuccess holds, so it also shows after
        // a failed sync.
        GameManager.GetFramework<MailManager>().RequestMailBoxSync(
            (inSuccess, inResponse) =>
            {
                MailBoxPanel mailPanel = CanvasControl.Instance.ShowPanel<MailBoxPanel>("UIPrefabs/Mail/MailBoxPanel");
                mailPanel.Refresh();
            });
    }

    public void OnGetFreeGift()
    {
        UISound.Button();
        // Order: confirm dialog, then the ad, then the server reward request, which is made only
        // from the ad's completion callback.
        UguiConfirmWindow.Show(MilloLocalization.Localize("CONFIRM_WATCH_AD"),
             () =>
             {
                 Debug.Log("Show ADS");
                 UnityAdsHelper.Show(() =>
                 {
                     Debug.Log("Request Watch Ads bonus from server");
                     GameManager.GetFramework<RewardManager>().RequestViewAdReward();
                 });
             }, null);
    }

    public void OpenQuestPanel()
    {
        UISound.Button();
        // As with mail, the quest panel opens after the sync, whatever the result.
        GameManager.GetFramework<QuestManager>().RequestProgressSync((inSuccess) =>
        {
            QuestPanel panel = CanvasControl.Instance.ShowPanel<QuestPanel>("UIPrefabs/Quest/QuestPanel");
            panel.Refresh();
        });
    }

    public void OpenRolePanel()
    {
        UISound.Button();
        RolePanel panel = CanvasControl.Instance.ShowPanel<RolePanel>("UIPrefabs/RolePanel");
        panel.Refresh(false);
    }

    public void OpenTeamPanel()
    {
        UISound.Button();
        EditorialTeamPanel panel = CanvasControl.Instance.ShowPanel<EditorialTeamPanel>(EditorialTeamPanel.Name);
        panel.Refresh(ERoleSelectMode.Normal, false);
    }

    public void StartGame()
    {
        UISound.Button();
        StageSelectPanel panel = CanvasControl.Instance.ShowPanel<StageSelectPanel>(StageSelectPanel.Name);
        panel.CheckLocked();
    }

    public void OnSettingClicked()
    {
        UISound.Button();
        SettingPanel panel = CanvasControl.Instance.ShowPanel<SettingPanel>("UIPrefabs/SettingPanel");
        panel.SetMode(SettingPanel.SettingMode.MAIN);
    }

    void OnShowAnimationEnd()
    {
        // Runs once per session at most: the flag is cleared after the first show animation ends.
        // Daily login is skipped while the tutorial is unfinished.
        if (_isFirstEntry && GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
        {
            ShowDailyLoginPanel();
        }
        _isFirstEntry = false;
    }

    void ShowBulletinPanel()
    {
        BulletinPanel panel = CanvasControl.Instance.ShowPanel<BulletinPanel>("UIPrefabs/Bulletin/BulletinPanel");
        panel.Refresh();
    }

    void ShowDailyLoginPanel()
    {
        GameManager.GetFramework<DailyLoginManager>().RequestDailyLoginSync((bool inResult, ResponseDailyLoginSync inResponse) =>
        {
            // If the sync fails, neither the login panel nor the bulletin panel is shown.
            if (!inResult)
            {
                return;
            }
            DateTime currentDate = DateTimeHelper.GetLocalTime();
            List<DailyLoginInfo> dailyLoginInfo = inResponse.DailyLoginData.DailyLoginInfos;
            // Picks the record whose LoginDate falls in the current local year and month.
            DailyLoginInfo info = dailyLoginInfo.Find(x =>
            {
                return DateTimeHelper.GetDate(x.LoginDate).Year == currentDate.Year && DateTimeHelper.GetDate(x.LoginDate).Month == currentDate.Month;
            });
            // Counts as logged in today only when that month's record exists and its LastLoginDay
            // matches today's day of month.
            bool isLogined = info != null && info.LastLoginDay == currentDate.Day;

            // The prompt is sent in both branches, with the login state as its argument.
            PromptDispatcher.Send(EPromptType.DailyLogin, isLogined);
            if (isLogined)
            {
                ShowBulletinPanel();
            }
            else
            {
                UISound.Button();
                DailyLoginPanel panel = CanvasControl.Instance.ShowPanel<DailyLoginPanel>("UIPrefabs/DailyLogin/DailyLoginPanel");
                // The bulletin is shown straight away if the player already logged in today, or
                // else after the daily login panel closes.
                panel.OnPanelCloseCb = ShowBulletinPanel;
            }
        });
    }

    public void OnAdBannerClicked()
    {
        // The click target is chosen by the banner sprite's name. A sprite matching neither
        // constant does nothing.
        if (AdBanner.sprite.name.Equals(AD_GAME_FB))
        {
            OpenUrlHelper.OpenFacebookPage("examplegamefans", "100000000000001");
        }
        else if (AdBanner.sprite.name.Equals(AD_OFFICIAL_FB))
        {
            OpenUrlHelper.OpenFacebookPage("examplestudio", "100000000000002");

        }
    }
}

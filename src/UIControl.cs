using SyreVik.UUI;
using UnityEngine;
using UnityEngine.EventSystems;

// The game scene's UI root, on the canvas root object beside CanvasControl.
public class UIControl : MonoBehaviour
{
    public static UIControl s_UIControl;

    private const string MainPanelPath = "UIPrefabs/main/MainPanel";
    private const string PlayerInfoHUDPath = "UIPrefabs/PlayerInfo";

    // The HUD panel, loaded on first use; ShowGameUI shows it.
    public GameHUD GameHUD
    {
        get { return CanvasControl.Instance.LoadPanel<GameHUD>(global::GameHUD.Name); }
    }

    void Awake()
    {
        s_UIControl = this;
    }

    void OnDestroy()
    {
        if (s_UIControl == this)
        {
            s_UIControl = null;
        }
    }

    public static void EnableWaitingPanel(bool inIsEnable)
    {
        if (inIsEnable)
        {
            CanvasControl.Instance.ShowPanel<WaitingPanel>(WaitingPanel.Name);
        }
        else
        {
            CanvasControl.Instance.HidePanel<WaitingPanel>();
        }
    }

    // True while the pointer is over a UI element, so a tap does not reach the board.
    public static bool IsOnUIevent()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    public void ShowGameUI()
    {
        CanvasControl.Instance.ShowPanel<GameHUD>(global::GameHUD.Name);
    }

    // Back from a stage: the HUD goes, the main panel and the info bar come back.
    public void ShowMainUI()
    {
        CanvasControl.Instance.HidePanel<GameHUD>();
        CanvasControl.Instance.ShowPanel<BaseUiPanel>(MainPanelPath);
        CanvasControl.Instance.ShowPanel<BaseUiPanel>(PlayerInfoHUDPath);
    }
}

/*
 * Shows a modal message window built from a prefab loaded from Resources and parented under the UI
 * manager's center anchor. One ShowMessage overload gives a close-only window with a plain Action;
 * it hides OK and Cancel. The other gives an OK/Cancel window with an Action<bool> and hides
 * Close. OnClose, OnCancel and OnOK each run the callback stored for that mode, if any, and then
 * destroy the window. Each window therefore answers at most once.
 */
using UnityEngine;
using SyreVik.UI;
using SyreVik.Framework;

public class ScrollConfirmWindow : MonoBehaviour
{
    /// <summary>
    /// Path relative to a Resources folder; Resources.Load resolves it at runtime.
    /// </summary>
    private static string PanelName = "UIPrefabs/new/System/ScrollConfirmWindow";
	
    public DynamicTextArea DynamicTextArea;
    public Dynamic3DText TitleText;
    public GameObject OKButton;
    public GameObject CloseButton;
    public GameObject CancelButton;
    
    private System.Action m_CloseCallback = null;
    private System.Action<bool> m_ConfirmCallback = null;
	
    public static void ShowMessage(string inTitle, string inMessage, System.Action inCallback)
    {
        ScrollConfirmWindow form = CreateForm(inTitle, inMessage);
        form.m_CloseCallback = inCallback;
        form.OKButton.SetActive(false);
        form.CancelButton.SetActive(false);
    }
    
    public static void ShowMessage(string inTitle, string inMessage, System.Action<bool> inCallback)
    {
        ScrollConfirmWindow form = CreateForm(inTitle, inMessage);
        form.m_ConfirmCallback = inCallback;
        form.CloseButton.SetActive(false);
    }
    
    private static ScrollConfirmWindow CreateForm(string inTitle, string inMessage)
    {
        // The loaded asset is instantiated and activated before its component is read, so the
        // prefab may be stored inactive.
        GameObject gameObject = Object.Instantiate(Resources.Load(PanelName)) as GameObject;
        gameObject.SetActive (true);
        ScrollConfirmWindow form = gameObject.GetComponent<ScrollConfirmWindow>();
        
        form.TitleText.Text = inTitle;
        form.DynamicTextArea.Text = inMessage;
        // Reparenting happens after the texts are set. The DynamicTextArea setter has already laid
        // out its runs using world positions.
        form.transform.parent = GameManager.GetFramework<UIManager>().GetAnchor( "AnchorCenter" );
        
        return form;
    }

    // Use this for initialization
    void Start()
    {
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    void OnClose()
    {
        if(m_CloseCallback != null)
            m_CloseCallback();
        Object.Destroy(gameObject);
    }

    void OnCancel()
    {
        if(m_ConfirmCallback != null)
            m_ConfirmCallback(false);
        Object.Destroy(gameObject);
    }

    void OnOK()
    {
        if(m_ConfirmCallback != null)
            m_ConfirmCallback(true);
        Object.Destroy(gameObject);
    }
}

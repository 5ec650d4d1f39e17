/*
 * Lets the player enter or change their name, prefilled with a random name each time the panel is
 * enabled. OnOk rejects an empty field and asks for confirmation before saving the name. Whoever
 * opens the panel can set Caller, hide the close button and supply OnCloseCallback, which
 * AfterClose runs once the panel has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Framework;
using Player;
using System.Collections.Generic;
using SyreVik.Localization;

public class EnterPlayerInfoPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/EnterPlayerInfoPanel";

    public InputField NameField;
    public GameObject CloseButton;

    public System.Type Caller;
    public System.Action OnCloseCallback;

    /// <summary>
    /// The word pools are loaded on first use; a random name is one entry from the first pool
    /// followed by one from the second.
    /// </summary>
    List<string> _aPool;
    List<string> _vPool;

    private void OnEnable()
    {
        RandomName();
    }

    public void OnOk()
    {
        if (NameField.text.Length == 0)
        {
            MessageBox.ShowMessage("Warning!", "ENTER_YOUR_NAME".Localize(), null);
            return;
        }

        string msg = string.Format("CONFIRM_YOUR_NAME".Localize(), NameField.text);
        MessageBox.ShowConfirmMessage(string.Empty, msg, (result) =>
        {
            if (result)
            {
                GameManager.GetFramework<PlayerManager>().InfoHelper.SetName(NameField.text);

                // When opened from InitialPanel, the first-login flow continues through
                // OnCloseCallback, so no success message is shown.
                if (Caller == typeof(InitialPanel))
                {
                    ClosePanel();
                }
                else
                {
                    MessageBox.ShowMessage(string.Empty, "CHANGE_NAME_SUCCESS".Localize(), null);
                    ClosePanel();
                }
            }
        });
    }

    public override void AfterClose()
    {
        if (OnCloseCallback != null)
        {
            OnCloseCallback();
        }
    }

    public void OnRandomNameButton()
    {
        RandomName();
    }

    public void SetCloseButton(bool inShow)
    {
        UICommon.SetActive(CloseButton, inShow);
    }

    public void OnClear()
    {
        if (NameField == null) return;
        //清除輸入框内容
        NameField.text = string.Empty;
    }
    void RandomName()
    {
        if (this._aPool == null || this._vPool == null)
        {
            RandomNameTableData.GetPools(out _aPool, out _vPool);
        }

        // Random.Range with int arguments excludes the upper bound, so each index falls inside its
        // pool.
        int aIndex = Random.Range(0, _aPool.Count);
        int vIndex = Random.Range(0, _vPool.Count);

        NameField.text = string.Format("{0}{1}", _aPool[aIndex], _vPool[vIndex]);
    }

}

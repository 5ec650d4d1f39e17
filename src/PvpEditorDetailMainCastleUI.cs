/*
 * Shows the main castle's picture, HP and level against the table maximum, and a countdown with a
 * finish-now price while the castle is producing or levelling up. Refresh redraws the info and
 * restarts a coroutine that redraws once a second while the status is LevelUp. It also enables the
 * level-up button only when no level limit applies, checked against the manager's level table and
 * its stored castle level. When the coroutine's loop ends, it redraws once more and reruns the
 * base refresh. The two callbacks pass Data to the editor panel's level-up and finish-now
 * requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SyreVik;
using Util;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDetailMainCastleUI : BasePvpEditorDetailUI
{
    public Image CastleImage;
    public Text HpText;
    public Text LevelText;
    public GameObject LeftTimeRoot;
    public Text LeftTimeLabel;
    public Text LeftTimeText;
    public Button LevelUpButton;
    public Button FinishNowButton;
    public CurrencyUI FinishNowCurrency;

    //------------------------------------------------------------
    public override void Refresh()
    {
        base.Refresh();

        RefreshInfo();
        // Stopping first keeps a single update loop running, even when Refresh is called many
        // times.
        StopAllCoroutines();
        StartCoroutine(ProcessUpdate());

        // Data can be null for fixed buildings, and the button's state is then left unchanged.
        if (Data != null)
        {
            var limit = Data.IsLevelLimit(EditorPanel.PvpEditorManager.PvpLevelTableData, EditorPanel.PvpEditorManager.PvpData.MainCastleLevel);
            LevelUpButton.interactable = (limit == Pvp.EPvpObjectLevelLimit.None);
        }
    }

    //------------------------------------------------------------
    private IEnumerator ProcessUpdate()
    {
        // The status is read again after each redraw, and each redraw calls CheckFinishedTime, so
        // the loop ends once the status is no longer LevelUp or Data is null.
        while (Data != null && Data.Status == Pvp.EPvpObjectStatus.LevelUp)
        {
            yield return new WaitForSeconds(1f);
            RefreshInfo();
        }

        RefreshInfo();
        // The base refresh runs again once the level-up wait is over.
        base.Refresh();
    }

    //------------------------------------------------------------
    private void RefreshInfo()
    {
        if (Data == null)
            return; //固定的建築物不需要點擊，所以可能沒有 Data

        // A single timestamp feeds the finish check, the seconds left and the countdown text, so
        // all three agree within one redraw.
        var now = DateTimeHelper.GetLocalTime();
        Data.CheckFinishedTime(now);

        // The table row is looked up by the current level. If the row is missing, an error is
        // logged and the previous image and texts stay on screen.
        PvpMainCastleTableData td = PvpMainCastleTableData.GetTableData(Data.Level);
        if (td == null)
        {
            Debug.LogError("PvpEditorDetailMainCastleUI,Refresh,PvpMainCastleTableData Level:" + Data.Level + ",not found");
            return;
        }

        this.CastleImage.sprite = Util.SpriteHelper.GetMapSprite(td.SpriteName);
        this.HpText.text = td.Hp.ToString();
        // For example, this shows 3/10 for level 3 when the table maximum is 10.
        this.LevelText.text = string.Format("{0}/{1}", Data.Level, PvpMainCastleTableData.MaxLevel);

        // Any status not matched here leaves the countdown and finish-now widgets as they were.
        switch (Data.Status)
        {
            case Pvp.EPvpObjectStatus.None:
                this.LeftTimeLabel.gameObject.SetActive(false);
                this.LeftTimeText.gameObject.SetActive(false);
                this.LeftTimeRoot.SetActive(false);
                this.FinishNowButton.gameObject.SetActive(false);
                this.FinishNowCurrency.gameObject.SetActive(false);
                break;
            case Pvp.EPvpObjectStatus.InProduction:
            case Pvp.EPvpObjectStatus.LevelUp:
                this.LeftTimeLabel.gameObject.SetActive(true);
                this.LeftTimeText.gameObject.SetActive(true);
                this.LeftTimeRoot.SetActive(true);
                this.FinishNowButton.gameObject.SetActive(true);
                this.FinishNowCurrency.gameObject.SetActive(true);

                // The global setting converts the seconds left into the finish-now price, which
                // goes in the last field of a Currency whose other six fields are zero.
                int leftSec = Data.LeftSeconds(now);
                int finishCurrency = GlobalSetting.Setting.TimeToCash(leftSec);

                this.LeftTimeText.text = Data.ToLeftTime(now);
                this.FinishNowCurrency.Refresh(new Currency(0, 0, 0, 0, 0, 0, finishCurrency));
                break;
            case Pvp.EPvpObjectStatus.WaitForHarvest:
                this.LeftTimeLabel.gameObject.SetActive(false);
                this.LeftTimeText.gameObject.SetActive(false);
                this.LeftTimeRoot.SetActive(false);
                this.FinishNowButton.gameObject.SetActive(false);
                this.FinishNowCurrency.gameObject.SetActive(false);
                break;
        }
    }

    //------------------------------------------------------------
    // Callback
    //------------------------------------------------------------
    public void OnButtonBlockLevelUpClicked()
    {
        EditorPanel.RequestLevelUpObject(Data);
    }

    public void OnButtonFinishedNowClicked()
    {
        EditorPanel.RequestFinishNowObject(Data);
    }
}

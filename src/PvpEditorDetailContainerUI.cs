/*
 * Shows one of two sub-pages, status or level, for the selected container slot, switched by the
 * tab callbacks. Refresh reruns the base refresh, selects the tab that matches CurrentPage, then
 * redraws that page. RefreshPage stores the chosen page and redraws it by hiding both sub-views
 * and re-enabling only the chosen one, bound to the current Slot. While CurrentPage is None, both
 * sub-views stay hidden.
 */
using UnityEngine;

//------------------------------------------------------------
// Data Struct
//------------------------------------------------------------
public enum EPvpContainerDetailPage
{
    None,
    Status,
    Level
}

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDetailContainerUI : BasePvpEditorDetailUI
{
    public GroupButton Tabs;
    public PvpContainerDetailStatusUI StatusUI;
    public PvpContainerDetailLevelUI LevelUI;
    public EPvpContainerDetailPage CurrentPage = EPvpContainerDetailPage.None;

    //------------------------------------------------------------
    public override void Refresh()
    {
        base.Refresh();

        // The enum is passed as its integer value (None 0, Status 1, Level 2), so the tab indices
        // are read in enum order.
        Tabs.SetButtonSelected((int)CurrentPage);
        RefreshPage(CurrentPage);
    }

    //------------------------------------------------------------
    public void RefreshStatus()
    {
        // Runs only the base refresh and leaves the sub-pages and the tab selection as they are.
        base.Refresh();
    }

    //------------------------------------------------------------
    public void RefreshPage(EPvpContainerDetailPage inPage)
    {
        CurrentPage = inPage;
        RefreshDetail();
    }

    //------------------------------------------------------------
    private void RefreshDetail()
    {   //因為資料量不大，沒必要做 Cache，直接隱藏就好
        // Both sub-views are hidden first, so switching pages never leaves the previous one
        // showing.
        this.StatusUI.gameObject.SetActive(false);
        LevelUI.gameObject.SetActive(false);

        // None matches no case, so both sub-views stay hidden.
        switch (CurrentPage)
        {
            case EPvpContainerDetailPage.Status:
                this.StatusUI.gameObject.SetActive(true);
                this.StatusUI.Refresh(this.Slot);
                break;
            case EPvpContainerDetailPage.Level:
                LevelUI.gameObject.SetActive(true);
                LevelUI.Refresh(this.Slot);
                break;
        }
    }

    //------------------------------------------------------------
    // Callback
    //------------------------------------------------------------
    public void OnPageStatusButtonClicked()
    {
        RefreshPage(EPvpContainerDetailPage.Status);
    }

    //------------------------------------------------------------
    public void OnPageLevelButtonClicked()
    {
        RefreshPage(EPvpContainerDetailPage.Level);
    }

    //------------------------------------------------------------
    public void OnButtonLevelUpClicked()
    {
        // Hands the current Data to the editor panel's level-up request.
        EditorPanel.RequestLevelUpObject(Data);
    }
}

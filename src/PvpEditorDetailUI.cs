/*
 * Holds the set of detail views and passes refreshes on to each of them, skipping null entries.
 * Refresh with a slot binds every view to that slot. The parameterless Refresh only redraws views
 * that are active and already hold both a slot and data.
 */
using UnityEngine;
using Pvp;
using System.Collections.Generic;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDetailUI : MonoBehaviour
{
    public List<BasePvpEditorDetailUI> DetailUis;

    //------------------------------------------------------------
    public void Refresh(PvpMapSlotUI inSlot)
    {
        foreach (BasePvpEditorDetailUI detailUi in DetailUis)
        {
            if (detailUi == null)
                continue;

            // Inactive views are refreshed here as well, since binding happens regardless of
            // activity.
            detailUi.Refresh(inSlot);
        }
    }

    //------------------------------------------------------------
    public void Refresh()
    {
        foreach (BasePvpEditorDetailUI detailUi in DetailUis)
        {
            if (detailUi == null)
                continue;

            if (!detailUi.gameObject.activeSelf || detailUi.Slot == null || detailUi.Data == null)
                continue; //還沒打開或正在被關閉

            detailUi.Refresh();
        }
    }
}

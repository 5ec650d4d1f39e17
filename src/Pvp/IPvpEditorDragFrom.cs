/*
 * Lets a PvP editor drag source hear drop results and drag end.
 */
using UnityEngine;
using Pvp;
using SyreVik.UI;

namespace Pvp
{
    public interface IPvpEditorDragFrom
    {
        void OnDragDropResult(bool inSuccess, PvpObjectData inSwapData);
        void OnEndDrag();
    }
}

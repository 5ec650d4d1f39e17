using UnityEngine;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDetailTrapUI : BasePvpEditorDetailUI
{
}

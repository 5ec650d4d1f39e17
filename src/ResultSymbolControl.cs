/*
 * Shows a victory or failure symbol under the UI root. Each symbol is loaded on first use and
 * cached in a static field, so all callers share the same one. Reset hides both symbols.
 */
using UnityEngine;
using SyreVik.UUI;
using SyreVik.Util;
using SyreVik.Framework;

public class ResultSymbolControl : MonoBehaviour
{
	static GameObject _victorySymbolObj = null;
	static GameObject _failedSymbolObj = null;

	public static void Reset()
	{
		UICommon.SetActive(_victorySymbolObj, false);
		UICommon.SetActive(_failedSymbolObj, false);
	}

	public static void ShowResultSymbol(bool inVictory)
	{
		GameObject symbol = null;
		if (inVictory)
		{
			if (_victorySymbolObj == null)
			{
				_victorySymbolObj = SyreVik.Util.ResourceHelper.Load<GameObject>("UIPrefabs/ResultVictory");
				_victorySymbolObj.transform.SetParent(UIControl.s_UIControl.transform, false);
			}
			symbol = _victorySymbolObj;
		}
		else
		{
			if (_failedSymbolObj == null)
			{
				_failedSymbolObj = SyreVik.Util.ResourceHelper.Load<GameObject>("UIPrefabs/ResultFailed");
				_failedSymbolObj.transform.SetParent(UIControl.s_UIControl.transform, false);
			}
			symbol = _failedSymbolObj;
		}

		// Deactivating the symbol before activating it puts it through a disable/enable cycle,
		// even if it was already showing.
		UICommon.SetActive(symbol, false);
		UICommon.SetActive(symbol, true);
	}
}

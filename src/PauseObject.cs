/*
 * Registers its GameObject with PauseManager for its lifetime and dims its effects when a dark
 * pause asks for it.
 */
using UnityEngine;
using SyreVik.UUI;
using SyreVik;
using SyreVik.Framework;
using System.Collections.Generic;

public class PauseObject : MonoBehaviour {
	public List<EffectControl> EffectControlList;
	public bool PauseExclude = false;
	public bool DarkExclude = false;

	void Awake() {
		GameManager.GetFramework<PauseManager>().RegisterObject(this);

		PauseExclude = false;
		DarkExclude = false;
	}

	void OnDestroy() {
		GameManager.GetFramework<PauseManager>().UnRegisterObject(this);
	}

	void Start() {
		InitialEffectControl();
	}
	
	void InitialEffectControl() {
		EffectControlList = new List<EffectControl>();
		EffectControl aEffectControl = null;
		aEffectControl = gameObject.GetComponent<EffectControl>();
		if (aEffectControl != null) {
			EffectControlList.Add(aEffectControl);
		}

		// GetComponentsInChildren also returns the object's own EffectControl, so that one can be
		// listed twice; setting DarkValue twice gives the same result.
		EffectControl[] aEffectControlArray = gameObject.GetComponentsInChildren<EffectControl>();
		if (aEffectControlArray.Length > 0) {
			for (int i = 0; i < aEffectControlArray.Length; ++i) {
				EffectControlList.Add(aEffectControlArray[i]);
			}
		}
	}

	/// <summary>
	/// Works on the list built in Start.
	/// </summary>
	public void SetPauseDark(bool inDark) {
		for (int i = 0; i < EffectControlList.Count; ++i) {
			EffectControl aEffectControl = EffectControlList[i];
			// Dark uses the shared MiscSetting.DarkValue, and 1 restores normal.
			aEffectControl.DarkValue = (inDark ? MiscSetting.Instance.DarkValue : 1f);
		}
	}
}

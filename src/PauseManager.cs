/*
 * Keeps the registry of PauseObjects and drives two separate effects over it: Pause freezes the
 * movement of every registered object except excluded ones through a PauseController, and
 * PauseDark dims their effects. A dark pause carries a deadline, and Update ends both the dark and
 * the movement pause once it passes.
 */
using UnityEngine;
using SyreVik.Framework;
using System.Collections.Generic;
using SyreVik;


public class PauseManager : GameFramework{

	List<PauseObject> _pauseList;
	public List<PauseObject> PauseList {
		get {
			if (_pauseList == null) {
				_pauseList = new List<global::PauseObject>();
			}
			return _pauseList;
		}
	}

	float _autoDisableDarkTime = 0f;
	bool _inDark = false;

	EleckTek.PauseController _pauseController = null;

	/// <summary>
	/// Found or added on first read; the UI filter mask is set only then.
	/// </summary>
	public EleckTek.PauseController ThePauseController { 
		get {
			if (_pauseController != null) {
				return _pauseController;
			}
			_pauseController = GetComponent<EleckTek.PauseController>();
			if (_pauseController == null) {
				_pauseController = gameObject.AddComponent<EleckTek.PauseController>();
			}
			_pauseController.activeFilterMask = EleckTek.PauseTypes.ActiveFilterMask.UI;
			return _pauseController;
		}
	}

	public void Pause(PauseObject inExcludeObject) {
		if (inExcludeObject != null) {
			inExcludeObject.PauseExclude = true;
		}
		// Stops any running pause first but keeps the exclude flags, so the flag set just above
		// still counts when the list is rebuilt.
		UnPause(false);
	
		if (ThePauseController.gameObjectAttributes == null) {
			ThePauseController.gameObjectAttributes = new List<EleckTek.PauseTypes.GameObjectAttributes>();
		}
		ThePauseController.gameObjectAttributes.Clear();

		for (int i = 0; i < PauseList.Count; ++i) {
			var aPauseObject = PauseList[i];
			if (aPauseObject.PauseExclude) {
				Debug.Log(aPauseObject.name + " PauseExclude");
				continue;
			}
			var aAttributes = new EleckTek.PauseTypes.GameObjectAttributes();
			aAttributes.gameObject = aPauseObject.gameObject;
			aAttributes.affects = EleckTek.PauseTypes.GameObjectAttributes.PausingAffects.movement;
			ThePauseController.gameObjectAttributes.Add(aAttributes);
		}

		ThePauseController.ActivatePauseProtocol();
	}

	/// <summary>
	/// By default also clears every PauseExclude flag, so an exclusion lasts for one pause only.
	/// </summary>
	public void UnPause(bool inClearExeculde = true) {
		ThePauseController.DeactivatePauseProtocol();
		if (!inClearExeculde) {
			return;
		}
		for (int i = 0; i < PauseList.Count; ++i) {
			PauseList[i].PauseExclude = false;
		}
	}

	/// <summary>
	/// Registering the same object twice has no effect.
	/// </summary>
	public void RegisterObject(PauseObject inObject) {
		if (PauseList.Contains(inObject)) {
			return;
		}
		PauseList.Add(inObject);
	}

	public void UnRegisterObject(PauseObject inObject) {
		PauseList.Remove(inObject);
	}

	public void PauseDark(PauseObject inExcludeObject,float inDuration) {
		_inDark = true;
		ResetAutoDisableDarkTime(inDuration);
		if (inExcludeObject != null) {
			inExcludeObject.DarkExclude = true;
		}

		for (int i = 0; i < PauseList.Count; ++i) {
			var aPauseObject = PauseList[i];
			if (aPauseObject.DarkExclude) {
				Debug.Log(aPauseObject.name + " Dark Exclude");
				continue;
			}
			aPauseObject.SetPauseDark(true);
		}
	}

	public void UnPauseDark() {
		_inDark = false;
        // 因為玩放完技能時，會暫停絕大部分的元素，但玩家可以在解放技能過程中放炸彈，
        // 所以炸彈會被暫停，等解放技能結束，只會恢復，之前有暫停的元素，之後放的炸彈還是被暫停。
		for (int i = 0; i < PauseList.Count; ++i) {
			PauseList[i].SetPauseDark(false);
			PauseList[i].DarkExclude = false;
		}
	}
 
	/// <summary>
	/// The deadline only moves later: at time 10 a 3-second call sets 13, and a 1-second call at
	/// time 11 keeps 13.
	/// </summary>
	void ResetAutoDisableDarkTime(float inDuration) {
		float aAllowedTime = Time.time + inDuration;
		if (aAllowedTime > _autoDisableDarkTime) {
			_autoDisableDarkTime = aAllowedTime;
		}
	}

	void Update() {
		if (!_inDark) {
			return;
		}
		if (Time.time >= _autoDisableDarkTime) {
			UnPauseDark();
			// Ending the dark also ends any movement pause and clears its exclusions.
			UnPause();
		}
	}


}

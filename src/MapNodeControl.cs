/*
 * Sends the game manager a tutorial message each time this map node object is enabled or disabled,
 * and collects the stage node UIs beneath it at start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapNodeControl : MonoBehaviour
{
	private List<StageNodeUI> StageNodeUIList = new List<StageNodeUI>();

	void Start()
	{
		StageNodeUIList.AddRange(GetComponentsInChildren<StageNodeUI>());
	}

	private void OnEnable()
	{
		SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialMapNodeShow");
	}

	private void OnDisable()
	{
		SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialMapNodeHide");
	}
}

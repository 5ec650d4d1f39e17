/*
 * Lists the stages of one chapter and remembers the list's scroll position per chapter. Refresh
 * loads the chapter's stages, filters them by tutorial state, binds them to list items, then
 * either restores the saved position when the same chapter is shown again or resets it to the
 * start. Opening a stage or its details saves the current position first. Entering a stage opens
 * role selection in normal mode.
 */
using SyreVik;
using SyreVik.UUI;
using SyreVik.Framework;
using Role;
using Stage;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageInfoPanel : BaseUiPanel
{
	public static string Name = "UIPrefabs/StageInfoPanel";
	public StageListItemUI StageListItemUIPrefab;
	public StageListItemUI LongStageItemUIPrefab;
	public Text EnergyCost;
	public Text StageName;
	public LayoutGroup ListContainer;
	public RectTransform ListRectTransform;

	private List<StageTableData> _stageTableDatas = new List<StageTableData>();
	protected Player.PlayerManager _playerManager;
	public List<StageTableData> StageTableDatas
	{
		get
		{
			return _stageTableDatas;
		}
		set
		{
			_stageTableDatas = value;
		}
	}

	private string _charpterId;
	private string _currenCharptee;
	public Player.PlayerManager PlayerManager
	{
		get
		{
			if (_playerManager == null)
			{
				_playerManager = GameManager.GetFramework<Player.PlayerManager>();
			}
			return _playerManager;
		}
	}

	private Vector3 _initRectPos;
	private Vector3 _listRectPos;
	public void Refresh(string inCharpterId)
	{
		_charpterId = inCharpterId;
		StageName.text = SyreVik.Localization.MilloLocalization.Localize("CHAPTER_" + _charpterId);
		StageTableDatas = StageTableData.GetChapterTableData(_charpterId);
		RefreshStageList();
		RefershListPosition();
	}

	private void RefreshStageList()
	{
		// When the tutorial is finished, tutorial stages are dropped. Before that, only tutorial
		// and endless stages remain.
		if (GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
		{
			StageTableDatas.RemoveAll(x => x.Tutorial);
		}
		else
		{
			StageTableDatas.RemoveAll(x => !x.Tutorial && !x.IsEndless);
		}

		// The endless stage is taken out of the list, so it never gets a normal list item. The
		// long item prefab is hidden here as well.
		LongStageItemUIPrefab.gameObject.SetActive(false);
		StageTableData endlessStage = StageTableDatas.Find(x => x.IsEndless);
		if (endlessStage != null)
		{
			StageTableDatas.Remove(endlessStage);
		}

		List<StageListItemUI> componentsList = ListContainer.gameObject.GetComponentsInChildren<StageListItemUI>(StageListItemUIPrefab, StageTableDatas.Count);
		for (int i = 0; i < StageTableDatas.Count; i++)
		{
			// Stages beyond the number of returned components get no view.
			if (i >= componentsList.Count)
			{
				continue;
			}
			StageListItemUI stageListItemUI = componentsList[i];
			stageListItemUI.gameObject.SetActive(true);
			stageListItemUI.StageTableData = StageTableDatas[i];
			// Each item is placed under the template prefab's parent, so the bound items sit
			// beside it.
			stageListItemUI.transform.SetParent(StageListItemUIPrefab.transform.parent, false);
		}
	}

	/// <summary>
	/// 刷新位置
	/// </summary>
	private void RefershListPosition()
	{
		// For example, reopening chapter 2 restores the position last saved there. Switching to
		// chapter 3 resets to the initial position, and chapter 3 becomes the remembered chapter.
		if (_charpterId == _currenCharptee)
		{
			ListRectTransform.anchoredPosition3D = _listRectPos;
		}
		else
		{
			ListRectTransform.anchoredPosition3D = _initRectPos;
			_listRectPos = _initRectPos;
			_currenCharptee = _charpterId;
		}
	}

	private void OnEnable()
	{
		GameManager.Instance.SendMessage("EventTutorialStageInfoShow");
	}

	private void OnDisable()
	{
		GameManager.Instance.SendMessage("EventTutorialStageInfoHide");
	}

	public void OnEnter(StageListItemUI inStageListItemUI)
	{
		// Endless stages are not entered from a list item.
		if (inStageListItemUI.StageTableData.IsEndless)
		{
			return;
		}

		OnEnter(inStageListItemUI.StageTableData);
		// The position is saved after opening role selection, so a later return to the same
		// chapter lands where the user left it.
		_listRectPos = ListRectTransform.anchoredPosition3D;
	}

	public void ProcessRecharge(int inChapterID)
	{
		PlayerManager.RequestRechargeEndless(inChapterID, (inResult, inResponse) =>
		{
			// A failed recharge request shows nothing. Success shows a completion message with an
			// empty title.
			if (!inResult)
			{
				return;
			}
            MessageBox.ShowMessage(string.Empty, SyreVik.Localization.MilloLocalization.Localize("RECHARGE_COMPLETE"), null);
		});
	}

	public void OnEnter(StageTableData inStageTableData)
	{
		UISound.Button();
		RoleSelectPanel roleSelectPanel = CanvasControl.Instance.ShowPanel<RoleSelectPanel>(RoleSelectPanel.Name);
		if (roleSelectPanel != null)
		{
			roleSelectPanel.Refresh(GameStartData.CreateNormalData(inStageTableData), ERoleSelectMode.Normal);
		}
	}

	public void OnStageDetail(StageListItemUI inStageListItemUI)
	{
		UISound.Button();
		StageDetailPanel stageDetailPanel = CanvasControl.Instance.ShowPanel<StageDetailPanel>(StageDetailPanel.Name);
		stageDetailPanel.StageTableData = inStageListItemUI.StageTableData;
		_listRectPos = ListRectTransform.anchoredPosition3D;
	}

	public override void BeforeOpen()
	{
		base.BeforeOpen();
		// The initial positions are captured only when ListRectTransform was unassigned. Otherwise
		// _initRectPos stays a zero vector, and a chapter switch resets to it.
		if (ListRectTransform == null)
		{
			ListRectTransform = ListContainer.gameObject.GetComponent<RectTransform>();
			_initRectPos = ListRectTransform.anchoredPosition3D;
			_listRectPos = ListRectTransform.anchoredPosition3D;
		}
	}
}

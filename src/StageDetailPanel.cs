/*
 * Detail popup for one stage. Assigning StageTableData fills the name, description and energy cost
 * and rebuilds the drop item views from StageInfoHelper. Starting the game hands the stored stage
 * to the stage info panel and closes this one. Enabling and disabling send tutorial messages.
 */
using SyreVik;
using SyreVik.UUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageDetailPanel : BaseUiPanel
{
	public static string Name = "UIPrefabs/StageDetailPanel";
	public ItemUI ItemUIPrefab;
	public Transform ItemContent;
	public Text EnergyCost;
	public Text StageName;
	public Text StageDescription;

	private Stage.StageTableData _stageTableData;
	public Stage.StageTableData StageTableData
	{
		get
		{
			return _stageTableData;
		}
		set
		{
			_stageTableData = value;
			// The setter writes to the text fields right away, so a null value or unassigned texts
			// throw here.
			StageName.text = _stageTableData.StageName;
			StageDescription.text = _stageTableData.StageDescription;
			EnergyCost.text = _stageTableData.Energy.ToString();

			// Old item views are removed before new ones are added. Unity defers Destroy to the
			// end of the frame, so both sets sit under ItemContent until then.
			for (int i = ItemContent.childCount - 1; i >= 0; i--)
			{
				Destroy(ItemContent.GetChild(i).gameObject);
			}

			List<Item.ItemTableData> itemList = Stage.StageInfoHelper.GetStageItemList(System.Convert.ToString(_stageTableData.ID));
			foreach (Item.ItemTableData itemTableData in itemList)
			{
				ItemUI itemUi = Instantiate(ItemUIPrefab);
				itemUi.Refresh(itemTableData.Id, 0);
				itemUi.transform.SetParent(ItemContent, false);

				itemUi.gameObject.SetActive(true);
			}
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	private void OnEnable()
	{
		SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialStageDetailShow");
	}

	private void OnDisable()
	{
		SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialStageDetailHide");
	}

	public void OnStartGame()
	{
		// Passing true to GetPanel is assumed to create the panel when it is missing; the stored
		// stage is then entered through the role selection path.
		StageInfoPanel panel = CanvasControl.Instance.GetPanel<StageInfoPanel>(StageInfoPanel.Name, true);
		panel.OnEnter(_stageTableData);
		ClosePanel();
	}

	public void OnCloseButtonClick()
	{
		UISound.ButtonBack();
		ClosePanel();
	}
}

/*
 * Drives the item panel's filter buttons. Each page button records SelectedPage, moves the
 * Selected marker to that button's height, copies its label into SelectedText and raises
 * OnPageButtonClickedNotify with the page. The All button moves the marker but raises its own
 * parameterless callback instead. Start selects the Equipment page.
 */
using System;
using Item;
using UnityEngine;
using UnityEngine.UI;

public class ItemFilterButtonsUI : MonoBehaviour
{
    public Image Selected;
    public Text SelectedText;
    public Button ButtonAll;
    public Button ButtonEquipment;
    public Button ButtonFragment;
    public Button ButtonScroll;
    public Button ButtonSoulstone;
    public Button ButtonConsumables;
    public Button ButtonSeed;

    public Text AllText;
    public Text EquipmentText;
    public Text FragmentText;
    public Text ScrollText;
    public Text SoulstoneText;
    public Text ConsumablesText;
    public Text SeedText;

    /// <summary>
    /// Listeners are optional; each handler checks for null before invoking.
    /// </summary>
    public Action<EItemPanelPage> OnPageButtonClickedNotify;
    public Action OnButtonAllClickedNotify;

    public EItemPanelPage SelectedPage;

    /// <summary>
    /// Runs during Unity's Start, so any listener must be attached before then to receive the
    /// initial Equipment notification.
    /// </summary>
    void Start()
    {
        Debug.Log("ItemFilterButtonsUI Start");

        OnButtonEquipmentClicked();
    }

    /// <summary>
    /// Leaves SelectedPage as it was, since "all" has no EItemPanelPage value here.
    /// </summary>
    public void OnButtonAllClicked()
    {
        ButtonSelected(ButtonAll, AllText);

        if (OnButtonAllClickedNotify != null)
        {
            OnButtonAllClickedNotify();
        }
    }

    public void OnButtonEquipmentClicked()
    {
        SelectedPage = EItemPanelPage.Equipment;
        ButtonSelected(ButtonEquipment, EquipmentText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Equipment);
        }
    }

    public void OnButtonFragmentClicked()
    {
        SelectedPage = EItemPanelPage.Fragment;
        ButtonSelected(ButtonFragment, FragmentText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Fragment);
        }
    }

    public void OnButtonScrollClicked()
    {
        SelectedPage = EItemPanelPage.Scroll;
        ButtonSelected(ButtonScroll, ScrollText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Scroll);
        }
    }

    public void OnButtonSoulstoneClicked()
    {
        SelectedPage = EItemPanelPage.Soulstone;
        ButtonSelected(ButtonSoulstone, SoulstoneText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Soulstone);
        }
    }

    public void OnButtonConsumablesClicked()
    {
        SelectedPage = EItemPanelPage.Consumables;
        ButtonSelected(ButtonConsumables, ConsumablesText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Consumables);
        }
    }

    public void OnButtonSeedClicked()
    {
        SelectedPage = EItemPanelPage.Seed;
        ButtonSelected(ButtonSeed, SeedText);

        if (OnPageButtonClickedNotify != null)
        {
            OnPageButtonClickedNotify(EItemPanelPage.Seed);
        }
    }

    /// <summary>
    /// Only the y coordinate is copied, so the marker keeps its own x and z and slides vertically
    /// beside the chosen button.
    /// </summary>
    private void ButtonSelected(Button inButton, Text inText)
    {
        Debug.Log("Button:" + inText.text + ", pos :" + inButton.transform.position);  
        SelectedText.text = inText.text;

        Vector3 temp = Selected.transform.position;
        temp.y = inButton.transform.position.y;
        Selected.transform.position = temp;
    }
}

/*
 * Fills a role detail panel with an info page and a story page. Refresh(RoleInfo) writes the
 * weighted totals, a per-attribute base-plus-bonus list and the story text, then shows the page
 * selected by Page. Setting Page, through the button handlers for example, toggles the two page
 * roots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Attrib;
using Role;
using SyreVik.Localization;

public class RoleInfoUI : MonoBehaviour {
    public enum EPage {
        Info,
        Story,
    }

    public GameObject InfoPageRoot;
    public GameObject StoryPageRoot;
    public Text MaxHP;
    public Text MaxStamina;
    public Text Exp;
    public Text AttributeInfo;
    public Text Story;

    private EPage _page;
    public EPage Page {
        get { return _page; }
        set {
            _page = value;
            RefreshPage();
        }
    }

    /// <summary>
    /// 刷新角色資訊。
    /// </summary>
    /// <param name="inRoleInfo"></param>
    public void Refresh(RoleInfo inRoleInfo) {
        // A null role hides the whole panel.
        if(inRoleInfo == null) {
            gameObject.SetActive(false);
            return;
        }

        // A weighted solo total that includes equipment and the role's own aura, computed fresh
        // rather than read from CurrentAttrib.
        AttribTableData curAttrib = inRoleInfo.GetSingleRoleAttrib(true);

        gameObject.SetActive(true);

        if(MaxHP != null)
            MaxHP.text = Mathf.FloorToInt(curAttrib.MaxHp).ToString();
        if(MaxStamina != null)
            MaxStamina.text = Mathf.FloorToInt(curAttrib.Stamina).ToString();   
        if(Exp != null)
            Exp.text = inRoleInfo.Exp + "/" + inRoleInfo.RoleLevelTableData.ExpToNextLevel;

        var base_attrib = inRoleInfo.GetNoEquipmentRoleAttrib(true);
        // Both value lists are indexed in EAttrib order, so position i is matched across them and
        // cast to EAttrib for the name.
        var base_attribs = base_attrib.GetIntValues();
        var cur_attribs = curAttrib.GetIntValues();
        List<string> loc_strs = new List<string>();
        for(int i=0;i<cur_attribs.Count;++i) {
            var cur_val = cur_attribs[i];
            var base_val = base_attribs[i];
            var attrib_loc = AttribTableData.GetAttribLocalName((EAttrib)i);
            // Attributes whose current value is zero or below are left out entirely.
            if (cur_val <= 0) {
                continue;
            }
            string loc_str = attrib_loc + " " + base_val;
            // Example: base 50 and current 65 give the name, 50 and a green "＋15".
            if(cur_val != base_val) {
                loc_str += "<color=#00FF00>＋" + (cur_val - base_val) + "</color>";
            }
            loc_strs.Add(loc_str);
        }

        if(AttributeInfo != null) {
            AttributeInfo.text = string.Join("\n", loc_strs.ToArray());
        }

        if(Story != null) {
            // The story key is built from Type, so Type "3" looks up "ROLE_STORY_3".
            Story.text = WelviraLocalization.Localize("ROLE_STORY_" + inRoleInfo.Type);
        }

        RefreshPage();
    }

    public void RefreshPage() {
        if(InfoPageRoot != null) {
            InfoPageRoot.SetActive(Page == EPage.Info);
        }

        if(StoryPageRoot != null) {
            StoryPageRoot.SetActive(Page == EPage.Story);
        }
    }

    public void OnInfoPageButtonClicked() {
        Page = EPage.Info;
    }

    public void OnStoryPageButtonClicked() {
        Page = EPage.Story;
    }
}

/*
 * Gives each role one HP bar cloned from a template. A role that is bound again reuses its bar,
 * and unbinding hides the bar.
 */
using System.Collections.Generic;
using UnityEngine;

//遊戲中每個角色一條血條
public class CharacterHpUiManager : MonoBehaviour
{
    public CharacterHpUi HpUiPrefab;

    private readonly List<CharacterHpUi> _hpUis = new List<CharacterHpUi>();

    private void Awake()
    {
        // Instantiate copies this inactive state, so new bars stay hidden until RefreshHp calls
        // Show.
        HpUiPrefab.gameObject.SetActive(false);
    }

    public CharacterHpUi BindHpUi(BaseRoleControl inRole)
    {
        CharacterHpUi hpUi = Find(inRole);
        if (hpUi != null)
        {
            return hpUi;
        }

        //角色已被刪除的血條一起刪掉
        foreach (CharacterHpUi oldHpUi in _hpUis.FindAll(x => x.Role == null))
        {
            Destroy(oldHpUi.gameObject);
        }
        // This cleanup runs only when a new bar has to be created.
        _hpUis.RemoveAll(x => x.Role == null);

        hpUi = Instantiate(HpUiPrefab);
        hpUi.transform.SetParent(transform, false);
        hpUi.Role = inRole;
        _hpUis.Add(hpUi);
        return hpUi;
    }

    //角色離場時隱藏血條, 角色會留著它 (BaseRoleControl.HpUi), 下次 RefreshHp 再顯示
    public void UnbindHpUi(BaseRoleControl inRole)
    {
        CharacterHpUi hpUi = Find(inRole);
        if (hpUi != null)
        {
            hpUi.Show(false);
        }
    }

    private CharacterHpUi Find(BaseRoleControl inRole)
    {
        // ReferenceEquals skips Unity's null check, so the lookup matches by object identity only.
        return _hpUis.Find(x => ReferenceEquals(x.Role, inRole));
    }
}

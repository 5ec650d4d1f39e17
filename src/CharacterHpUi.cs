/*
 * Fills an HP bar, keeps it one block above its role in each LateUpdate, and hides it once its
 * show time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

//角色頭上的血條, 跟著角色移動
public class CharacterHpUi : MonoBehaviour
{
    public Slider HpSlider;

    public BaseRoleControl Role { get; set; }

    //血條顯示到這個時間後隱藏, 0 表示一直顯示
    private float _hideTime;

    public void RefreshHp(int inHp, int inMaxHp, bool inIsParty, float inShowTime)
    {
        // 30 of 120 HP fills a quarter of the bar; a max of 0 or less shows it empty.
        HpSlider.value = inMaxHp > 0 ? (float)inHp / inMaxHp : 0f;
        Show(true);
        // A show time of 0 or less keeps the bar visible until something else hides it.
        _hideTime = inShowTime > 0f ? Time.time + inShowTime : 0f;
    }

    public void Show(bool inShow)
    {
        gameObject.SetActive(inShow);
    }

    private void LateUpdate()
    {
        // Without a role, the bar neither moves nor hides itself.
        if (Role == null)
        {
            return;
        }

        Vector3 position = Role.transform.position + new Vector3(0f, Map.Instance.Generator.BlockSize, 0f);
        position.z = transform.position.z;
        transform.position = position;

        if (_hideTime > 0f && Time.time >= _hideTime)
        {
            Show(false);
        }
    }
}

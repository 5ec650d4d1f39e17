/*
 * Shows an HP slider for the enemy passed to SetMonsterControl and keeps it one map block above
 * that enemy at the bar's own z. It hides itself once the enemy is null or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHpBarControl : MonoBehaviour
{
	public BaseRoleControl Enemy;

	public Slider Slider;

	private void Start()
	{
	}

	public void SetMonsterControl(BaseRoleControl inEnemy)
	{
		this.Enemy = inEnemy;
		base.gameObject.SetActive(true);
	}

	private void Update()
	{
		if (this.Enemy == null || this.Enemy.IsDead)
		{
			this.Enemy = null;
			base.gameObject.SetActive(false);
			return;
		}
		this.Slider.value = (float)this.Enemy.Hp / (float)this.Enemy.MaxHp;
		Vector3 a = this.Enemy.transform.position + new Vector3(0f, Map.Instance.Generator.BlockSize, 0f);
		a.z = base.transform.position.z;
		base.transform.position = a;
	}
}

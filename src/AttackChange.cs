/*
 * Holds an attack multiplier, 1.0 meaning unchanged, that the berserker passive raises and resets.
 */
using UnityEngine;

public class AttackChange : MonoBehaviour
{
	public float AttackIncrease = 1.0f;
}

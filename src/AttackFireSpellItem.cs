/*
 * Declares a spell item that adds nothing to BaseSpellItem.
 */
using UnityEngine;
public class AttackFireSpellItem : BaseSpellItem
{
}

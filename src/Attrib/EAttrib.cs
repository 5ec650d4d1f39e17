/*
 * Lists character stat attributes, implicitly numbered from Str at 0 through UndeadAttackRate at
 * 27, so inserting a member shifts every later number.
 */
namespace Attrib {
    public enum EAttrib
    {
	    Str,
	    Int,
	    Agi,
	    MaxHp,
        MaxHpRate,
	    Stamina,
        StaminaRate,
        Attack,
	    MAttack,
	    Armor,            
	    Resistance,
	    Critical,
        CriticalRate,
	    MCritical,
        MCriticalRate,
	    HpRecovery,        
	    EnergyRecovery,   
	    Dodge,          
        
        ArmorIgnore,
        ResistanceIgnore,
        HpSuckLv,
        HealEnhance,

        /// <summary>
        /// The six element attack rates occupy 22 through 27.
        /// </summary>
        FireAttackRate,
        WaterAttackRate,
        WoodAttackRate,
        LightAttackRate,
        DarkAttackRate,
        UndeadAttackRate,
    };
}

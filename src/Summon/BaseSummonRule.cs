/*
 * Holds the per-type summon rule hooks that a SummonProfile forwards to; the defaults do nothing,
 * report no free summon, and return an empty wait string.
 */
using SyreVik;
using UnityEngine;

namespace Summon
{
    public abstract class BaseSummonRule
    {
        public SummonProfile Profile;
        
        public virtual void Reset()
        {
            
        }

        public virtual void FreeCountCheck()
        {
            
        }

        public virtual bool IsFreeNow()
        {
            return false;
        }

        public virtual void UseFreeSummon()
        {
            
        }

        public virtual string ToNextFreeTime()
        {
            return string.Empty;
        }
        
        
    }
}

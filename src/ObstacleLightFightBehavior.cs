/*
 * Attack coroutine ends at once, so this behavior never casts anything.
 */
using System.Collections;

public class ObstacleLightFightBehavior : BaseFightBehavior 
{
    protected override IEnumerator ProcessAttack()
    {
        yield break;
    }
}

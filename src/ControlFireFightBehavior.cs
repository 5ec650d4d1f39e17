/*
 * Ends the attack loop immediately, so this monster never casts.
 */
using System.Collections;

public class ControlFireFightBehavior : BaseFightBehavior
{
    #region
    protected override IEnumerator ProcessAttack()
    {
        yield break;
    }
    #endregion
}

/*
 * A RenewData that also carries a sprite collection's name.
 */
namespace SyreVik.Renew
{
    public class RenewSpriteData : RenewData
    {
        public string SpriteCollectionName;
    }
}

/*
 * Shop page types and in-app product types; EShopType values are explicit from 0 to 10 with Max
 * following as 11.
 */
namespace Shop
{
    public enum EShopType
    {
        ItemFireElement = 0,
        ItemWaterElement = 1,
        ItemWoodElement = 2,
        ItemLightElement = 3,
        ItemDarkElement = 4,
        Coin = 5,
        Cash = 6,
        BuyEnergy = 7,
        BuyCoin = 8,
        Iap = 9,
        Pvp = 10,

        Max
    }

    // 要跟 cash.tsv 的第四欄 ProductType 的英文對的起來才行...
    public enum eIapProductType
    {
        Cash = 0,
        Monthly = 1
    }
};

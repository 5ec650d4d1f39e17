/*
 * Stores seven integer amounts and supports arithmetic, comparison and equality over all seven
 * fields. Helper methods move only the five elements through arrays or item ids. Comparisons work
 * per field: a < b when any field is lower, so a < b and a > b can both be true.
 */
using System;
using System.Collections.Generic;
using SyreVik.Localization;

// 玩家貨幣：五種元素、金幣、鑽石
[Serializable]
public struct Currency
{
    public int Fire;
    public int Water;
    public int Wood;
    public int Light;
    public int Dark;
    public int Coin;
    public int Cash;

    /// <summary>
    /// All seven fields are 0.
    /// </summary>
    public static readonly Currency Zero = new Currency();

    public Currency(int inFire, int inWater, int inWood, int inLight, int inDark, int inCoin, int inCash)
    {
        Fire = inFire;
        Water = inWater;
        Wood = inWood;
        Light = inLight;
        Dark = inDark;
        Coin = inCoin;
        Cash = inCash;
    }

    /// <summary>
    /// The other fields stay 0; an element outside these five gives a value equal to Zero.
    /// </summary>
    public Currency(Role.EElementType inElementType, int inCount) : this()
    {
        switch (inElementType)
        {
            case Role.EElementType.Fire: Fire = inCount; break;
            case Role.EElementType.Water: Water = inCount; break;
            case Role.EElementType.Wood: Wood = inCount; break;
            case Role.EElementType.Light: Light = inCount; break;
            case Role.EElementType.Dark: Dark = inCount; break;
        }
    }

    // 元素道具 451~455 依序為 火、水、木、光、暗
    public void AddValue(string inItemId, int inCount)
    {
        // Any other item id is ignored, and the value stays unchanged.
        switch (inItemId)
        {
            case "451": Fire += inCount; break;
            case "452": Water += inCount; break;
            case "453": Wood += inCount; break;
            case "454": Light += inCount; break;
            case "455": Dark += inCount; break;
        }
    }

    public void AddValue(Item.ItemData inItem)
    {
        AddValue(inItem.Id, inItem.Count);
    }

    // 依比例調整各項數量（無條件捨去）
    public void Rate(float inRate)
    {
        // The int cast truncates toward zero: 7 at rate 0.5 gives 3, and -7 gives -3.
        Fire = (int)(Fire * inRate);
        Water = (int)(Water * inRate);
        Wood = (int)(Wood * inRate);
        Light = (int)(Light * inRate);
        Dark = (int)(Dark * inRate);
        Coin = (int)(Coin * inRate);
        Cash = (int)(Cash * inRate);
    }

    public int[] ToElementArray()
    {
        return new int[] { Fire, Water, Wood, Light, Dark };
    }

    public void FromElementArray(int[] inValues)
    {
        // Needs at least five entries; Coin and Cash keep their current values.
        Fire = inValues[0];
        Water = inValues[1];
        Wood = inValues[2];
        Light = inValues[3];
        Dark = inValues[4];
    }

    private int[] ToArray()
    {
        return new int[] { Fire, Water, Wood, Light, Dark, Coin, Cash };
    }

    public string ToLocalString()
    {
        var theKeys = new string[] { "CURRENCY_FIRE", "CURRENCY_WATER", "CURRENCY_WOOD", "CURRENCY_LIGHT", "CURRENCY_DARK", "CURRENCY_COIN", "CURRENCY_CASH" };
        var theValues = ToArray();
        var theParts = new List<string>();
        for (int i = 0; i < theValues.Length; i++)
        {
            // Zero amounts are skipped, so Fire 5 and Coin 100 give the localized fire name with 5
            // and the coin name with 100. A value with every field 0 gives an empty string.
            if (theValues[i] != 0)
                theParts.Add(WelviraLocalization.Localize(theKeys[i]) + " " + theValues[i]);
        }
        return string.Join(", ", theParts.ToArray());
    }

    // 任一種不足即為不足
    public static bool operator <(Currency a, Currency b)
    {
        // Example: a with Fire 5 and Coin 100 against b with Fire 3 and Coin 200 is short on Coin,
        // so a < b. Because b is short on Fire, a > b is true as well.
        var x = a.ToArray();
        var y = b.ToArray();
        for (int i = 0; i < x.Length; i++)
        {
            if (x[i] < y[i])
                return true;
        }
        return false;
    }

    public static bool operator >=(Currency a, Currency b)
    {
        // a >= b only when every field of a is at least b's.
        return !(a < b);
    }

    public static bool operator >(Currency a, Currency b)
    {
        return b < a;
    }

    public static bool operator <=(Currency a, Currency b)
    {
        // a <= b only when every field of a is at most b's.
        return b >= a;
    }

    public static Currency operator +(Currency a, Currency b)
    {
        return new Currency(a.Fire + b.Fire, a.Water + b.Water, a.Wood + b.Wood, a.Light + b.Light, a.Dark + b.Dark, a.Coin + b.Coin, a.Cash + b.Cash);
    }

    public static Currency operator -(Currency a, Currency b)
    {
        return new Currency(a.Fire - b.Fire, a.Water - b.Water, a.Wood - b.Wood, a.Light - b.Light, a.Dark - b.Dark, a.Coin - b.Coin, a.Cash - b.Cash);
    }

    public static Currency operator *(Currency a, int b)
    {
        return new Currency(a.Fire * b, a.Water * b, a.Wood * b, a.Light * b, a.Dark * b, a.Coin * b, a.Cash * b);
    }

    public static bool operator ==(Currency a, Currency b)
    {
        // Equality compares all seven fields, and GetHashCode combines the same seven, so equal
        // values hash alike.
        return a.Equals(b);
    }

    public static bool operator !=(Currency a, Currency b)
    {
        return !a.Equals(b);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Currency))
            return false;
        var o = (Currency)obj;
        return Fire == o.Fire && Water == o.Water && Wood == o.Wood && Light == o.Light && Dark == o.Dark && Coin == o.Coin && Cash == o.Cash;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Fire, Water, Wood, Light, Dark, Coin, Cash);
    }

    public override string ToString()
    {
        return string.Format("Fire:{0} Water:{1} Wood:{2} Light:{3} Dark:{4} Coin:{5} Cash:{6}", Fire, Water, Wood, Light, Dark, Coin, Cash);
    }
}

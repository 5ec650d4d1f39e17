/*
 * Shows a row of currency amounts in which each text is visible only while its value is nonzero.
 * One Refresh takes a Currency and always hides experience and energy. The other sums a reward
 * list by attachment type into a Currency plus separate experience and energy totals. It then
 * passes the Currency to the first Refresh and shows experience and energy only when asked.
 */
using System.Collections.Generic;
using MailSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 貨幣（花費或獎勵）：每種貨幣一個數字（圖示在其下），只顯示不為 0 的。
/// </summary>
public class CurrencyUI : MonoBehaviour
{
    public Text FireText;
    public Text WaterText;
    public Text WoodText;
    public Text LightText;
    public Text DarkText;
    public Text CoinText;
    public Text CashText;
    public Text ExpText;
    public Text EnergyText;

    public void Refresh(Currency inCurrency)
    {
        SetValue(FireText, inCurrency.Fire);
        SetValue(WaterText, inCurrency.Water);
        SetValue(WoodText, inCurrency.Wood);
        SetValue(LightText, inCurrency.Light);
        SetValue(DarkText, inCurrency.Dark);
        SetValue(CoinText, inCurrency.Coin);
        SetValue(CashText, inCurrency.Cash);
        // A plain Currency carries no experience or energy, so both are hidden here; the reward
        // overload may show them again afterwards.
        SetValue(ExpText, 0);
        SetValue(EnergyText, 0);
    }

    /// <summary>
    /// 獎勵清單（郵件附件格式）中的貨幣；inShowExpEnergy 時一併顯示經驗與體力。道具與英雄不在此顯示。
    /// </summary>
    public void Refresh(List<MailAttachment> inRewards, bool inShowExpEnergy)
    {
        Currency currency = Currency.Zero;
        int exp = 0;
        int energy = 0;
        foreach (MailAttachment reward in inRewards)
        {
            // Counts of one type add up, e.g. Coin attachments of 100 and 50 show "150";
            // attachment types without a case are skipped.
            switch (reward.AttacmentType)
            {
                case EMailAttachmentType.Fire: currency.Fire += reward.Count; break;
                case EMailAttachmentType.Water: currency.Water += reward.Count; break;
                case EMailAttachmentType.Wood: currency.Wood += reward.Count; break;
                case EMailAttachmentType.Light: currency.Light += reward.Count; break;
                case EMailAttachmentType.Dark: currency.Dark += reward.Count; break;
                case EMailAttachmentType.Coin: currency.Coin += reward.Count; break;
                case EMailAttachmentType.Cash: currency.Cash += reward.Count; break;
                case EMailAttachmentType.Exp: exp += reward.Count; break;
                case EMailAttachmentType.Energy: energy += reward.Count; break;
                case EMailAttachmentType.Item: currency.AddValue(reward.Value, reward.Count); break;   // 元素道具 451~455
            }
        }

        Refresh(currency);
        if (inShowExpEnergy)
        {
            SetValue(ExpText, exp);
            SetValue(EnergyText, energy);
        }
    }

    private static void SetValue(Text inText, int inValue)
    {
        // Only an exact 0 hides the text; negative values still show, and the text is written even
        // while hidden.
        inText.gameObject.SetActive(inValue != 0);
        inText.text = inValue.ToString();
    }
}

/*
 * Counts five element currency labels up from zero to a result amount over about one second. Reset
 * sets every label to "0". ShowResultProcess steps shown float values toward the targets each
 * frame, writes the floored values to the labels, and plays a tick sound until the running
 * Currency equals the target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Player;

public class ResultCurrencyUI : MonoBehaviour
{
	public Text FireText;
	public Text WaterText;
	public Text WoodText;
	public Text LightText;
	public Text DarkText;
	
	public void Reset()
	{
		this.FireText.text = "0";
		this.WaterText.text = "0";
		this.WoodText.text = "0";
		this.LightText.text = "0";
		this.DarkText.text = "0";
	}
	
	public IEnumerator ShowResultProcess( Currency inCurrency )
    {
		Text[] texts = new Text[] { FireText, WaterText, WoodText, LightText, DarkText };
		// Coin and Cash are cleared on the passed object, so only the five element values are
		// counted up.
		inCurrency.Coin = 0;
		inCurrency.Cash = 0;
		var currency = Currency.Zero;
		var targetValue = inCurrency.ToElementArray();
		var showValue = new float[ 5 ];
		
		while( currency != inCurrency ) 
		{
			UISound.Play( "score(single)" );
			yield return new WaitForEndOfFrame();
			var currencyValue = currency.ToElementArray();
			for( int i = 0; i < currencyValue.Length; i++ )
			{
				// The step per frame is target times deltaTime, so each value takes about one
				// second whatever its size. For example, a target of 300 at 60 fps rises by 5 each
				// frame.
				showValue[ i ] = Mathf.MoveTowards( showValue[ i ], targetValue[ i ], targetValue[ i ] * Time.deltaTime );
				currencyValue[ i ] = Mathf.FloorToInt( showValue[ i ] );
				texts[ i ].text = currencyValue[ i ].ToString();
			}
			currency.FromElementArray( currencyValue );
		}
	}
}

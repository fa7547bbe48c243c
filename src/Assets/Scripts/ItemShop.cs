/*
 * Turns a store product id into drinks. It strips the bundle-identifier prefix, and for ids
 * containing "drink" it parses the rest as a count, adds that many drinks, logs the purchase and
 * marks the player as paying.
 */
using UnityEngine;
using System;

using ex2D;

public class ItemShop : MonoBehaviour {

	public enum KIND
	{
		ADS_REMOVER,
		DRINK_1,
		DRINK_3,
		DRINK_9,
		NUM
	}

	private static int INVITE_LIMIT = 5;

	public void buyItem(string productId) {
		string value = productId.Replace(Property.BundleIdentifier+".", string.Empty);
		if (value.IndexOf("drink") >= 0) {
			// For example, "<bundle>.drink3" becomes "drink3", then "3", which adds 3 drinks;
			// int.Parse throws on a non-numeric remainder.
			string num = value.Replace("drink",string.Empty);
			buyDrink(num);
			Native.TrackPageView("/buy/"+productId);
			//課金済みユーザー
			SaveData.save_field.pay_user = true;
		}
	}

	public void	buyDrink(string num){
		int add_point = int.Parse(num);;

		SaveData.AddDrink(add_point);
	}
}

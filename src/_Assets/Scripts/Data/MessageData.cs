/*
 * Holds a language setting, message strings indexed by id, and a static table giving each language
 * its file suffix.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageData : DataClassBase 
{
	public enum LANGUAGE{
		JAPAN =0,
		ENGLISH,
		KOREAN,
		CHINESE,

		MAX_NUM
	};
	public LANGUAGE	language=LANGUAGE.JAPAN;

	//						  {日本語　 ,English ,한국어　  ,中文}
    public static string[] language_suffix = {"ja", "en", "kr", "ch"};

	public static string GetCurrentSuffix(LANGUAGE lang = LANGUAGE.JAPAN) {

		// Order must match LANGUAGE; MAX_NUM (4) indexes past the array and throws.
		return language_suffix[(int)lang];
	}

	//メッセージ文字列のリスト
	public List<string>	data=new List<string>();

	//idで指定したメッセージを返す
	public string GetString(int id)
	{
		return data[id];
	}
}

/*
 * Shows one ranking row: level, user name, points and rank. Awake caches the child fonts and
 * sprites by name, and the setters write to them. For ranks "1" to "3", SetRank shows a dedicated
 * sprite instead of text. SetRankOut shows the localized out-of-ranking text and applies the
 * narrower rank scale.
 */
using UnityEngine;

public class RankingScore : MonoBehaviour
{
	/// <summary>
	/// Only the x of these offsets is used. The rank text keeps its own y and z.
	/// </summary>
	private static readonly Vector3 TEXT_OFFSET = new Vector3(-174.2f, 0f, -5f);
	private static readonly Vector3 TEXT_OUT_OFFSET = new Vector3(-170f, 0f, -5f);
	private static readonly Vector2 RANK_DEFAULT_SCALE = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// Only the x component differs between the two scales, because SetRankScale always takes y
	/// from RANK_DEFAULT_SCALE.
	/// </summary>
	private static readonly Vector2 RANK_OUT_DEFAULT_SCALE = new Vector2(0.3f, 0.5f);

	private Transform cache_trans;
	private exSpriteFont lv;

	private exSpriteFont user_name;

	private exSpriteFont point;

	private exSpriteFont rank;
	private exSprite rank_1;
	private exSprite rank_2;
	private exSprite rank_3;
		
	// Use this for initialization
	private	void Awake()
	{
		cache_trans = transform;
		
		Transform item = cache_trans.FindChild("lv");
		if ( item != null )
		{
			lv = item.gameObject.GetComponent<exSpriteFont>();
		}
		
		item = cache_trans.FindChild("name");
		if ( item != null )
		{
			user_name = item.gameObject.GetComponent<exSpriteFont>();
		}
		
		item = cache_trans.FindChild("point");
		if ( item != null )
		{
			point = item.gameObject.GetComponent<exSpriteFont>();
		}
		
		item = cache_trans.FindChild("rank");
		if ( item != null )
		{
			rank = item.gameObject.GetComponent<exSpriteFont>();
		}
		
		item = cache_trans.FindChild("rank_1");
		if ( item != null )
		{
			rank_1 = item.gameObject.GetComponent<exSprite>();
		}
		
		item = cache_trans.FindChild("rank_2");
		if ( item != null )
		{
			rank_2 = item.gameObject.GetComponent<exSprite>();
		}
		
		item = cache_trans.FindChild("rank_3");
		if ( item != null )
		{
			rank_3 = item.gameObject.GetComponent<exSprite>();
		}
	}
	
	public Transform CacheTrans {
		get { return cache_trans;}
	}

	public void SetLV( string s )
	{
		lv.text = s;
	}

	public void SetName( string s )
	{
		user_name.text = s;
	}
	
	public void SetPoint( string s )
	{
		point.text = s;
	}
	
	public void SetRank( string s )
	{
		// All four rank visuals are hidden first, so exactly one of them ends up enabled.
		rank.enabled = false;
		rank_1.enabled = false;
		rank_2.enabled = false;
		rank_3.enabled = false;
		
		// A string match, so "01" or " 1" falls through to the text display.
		switch (s)
		{
		case "1" :
			rank_1.enabled = true;
			break;
		case "2" :
			rank_2.enabled = true;
			break;
		case "3" :
			rank_3.enabled = true;
			break;
		
		default :
			rank.enabled = true;
			rank.text = s;
			break;
		}
	}
	
	public void SetRankOut()
	{
		rank.enabled = true;
		rank_1.enabled = false;
		rank_2.enabled = false;
		rank_3.enabled = false;
		
		rank.text = EL_Singleton<GUIManager>.GetInstance().GetMessage(Message.Common_msg.RANKING_OUT);
		
		SetRankScale(false);
	}
	
	public void SetRankScale( bool isRankIn )
	{
		Vector3 scale_pos = TEXT_OFFSET;
		Vector2 scale = RANK_DEFAULT_SCALE;
		
		if (!isRankIn)
		{
			scale_pos = TEXT_OUT_OFFSET;
			scale = RANK_OUT_DEFAULT_SCALE;
		}
		
		// Ranked in: x becomes -174.2 and the x scale 0.5. Out of ranking: x becomes -170 and the
		// x scale 0.3. The y scale stays 0.5 in both cases.
		Vector3 pos = new Vector3(scale_pos.x, rank.transform.localPosition.y, rank.transform.localPosition.z);
		Vector2 s = new Vector2(scale.x, RANK_DEFAULT_SCALE.y);
		
		rank.transform.localPosition = pos;
		rank.scale = s;
	}
}

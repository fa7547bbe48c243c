/*
 * Shows one stage's button on a stage-select panel: the stage number, a lock cover, a "new" badge
 * and three stars. Init must run first, because every later setter works only on the child objects
 * Init finds and does nothing for a child that is missing. SetStatus reads the saved unlock flag,
 * the "new" flag and the best time for one chapter and stage, then calls the setters below. In
 * non-release builds, DebugMenu values can force a stage to show as unlocked.
 */
using UnityEngine;

public class AreaPanelControl : SwipePanel
{
	private GameObject m_LockObj = null;
	private GameObject m_NewObj = null;
	private GameObject m_Star01 = null;
	private GameObject m_Star02 = null;
	private GameObject m_Star03 = null;
	private exSprite m_NumberObj1 = null;
	private exSprite m_NumberObj2 = null;
	
	public exAtlas CommonAtlas;
	
	public UIPosition NewScaleStart;
	public UIPosition NewScaleLoop;

	//================================================================================
	
	public void Init()
	{
		// Looks up the child objects by name once. Any child that is not found stays null, and the
		// setter for it then does nothing.
		Transform t = null;
		t = this.transform.FindChild("Lock");
		if (t != null) {
			m_LockObj = t.gameObject;
		}
		
		t = this.transform.FindChild("New");
		if (t != null) {
			m_NewObj = t.gameObject;
		}
		
		t = this.transform.FindChild("StarOff1");
		if (t != null) {
			m_Star01 = t.gameObject;
		}
		
		t = this.transform.FindChild("StarOff2");
		if (t != null) {
			m_Star02 = t.gameObject;
		}

		t = this.transform.FindChild("StarOff3");
		if (t != null) {
			m_Star03 = t.gameObject;
		}
		
		t = this.transform.FindChild("NumberText1");
		if (t != null) {
			m_NumberObj1 = t.GetComponent<exSprite>();
		}
		
		t = this.transform.FindChild("NumberText2");
		if (t != null) {
			m_NumberObj2 = t.GetComponent<exSprite>();
		}
	}
	
	/// <summary>
	/// Turns saved progress into what the panel shows. The stage index is zero-based, so stage 4 is
	/// drawn as "5". A locked stage hides the stars and the badge.
	/// </summary>
	public void SetStatus( int chapter, int stage )
	{
		int rank = -1;
		bool unlock = false;
		
		// The rank is worked out from the stored best time for this stage. A rank of -1 lights no
		// stars.
		rank = GameManager.GetRank( chapter, stage, SaveData.save_field.stage_high_time[ chapter, stage ] );
		unlock = SaveData.save_field.stage_unlock[ chapter, stage ];
		
        if( !Property.release )
        {
            // A debug value of 1 or more unlocks every stage. Otherwise STAGE_UNLOCK unlocks every
            // chapter below its value, so a value of 2 unlocks chapters 0 and 1.
            if (DebugMenu.GetValue("STAGE_ALL_UNLOCK") >= 1)
            {
                unlock = true;
            }
            else if (DebugMenu.GetValue("STAGE_UNLOCK") > chapter )
            {
                unlock = true;
            }
        }
				
		SetNumberObj(true, stage+1);
		SetLockObj(!unlock);
		if (unlock)
		{
			SetNewObj( SaveData.save_field.stage_new_visible[ chapter, stage ] );
			
			// All three star frames are shown unlit first, so stars lit by an earlier call are
			// cleared before the current rank lights them again.
			SetStar01Obj(true, false);
			SetStar02Obj(true, false);
			SetStar03Obj(true, false);
            		
			if (rank != -1)
			{
				// A lower rank is better. Rank 0 lights all three stars, rank 1 lights stars 1 and
				// 2, and rank 2 lights only star 1.
				if (rank <= 0) SetStar03Obj(true,true);
				if (rank <= 1) SetStar02Obj(true,true);
				if (rank <= 2) SetStar01Obj(true,true);				
			}
		}
		else
		{
			SetStar01Obj(false , false);
			SetStar02Obj(false , false);
			SetStar03Obj(false , false);
			SetNewObj(	false);
		}
	}
	

	public void SetLockObj(bool act)
	{
		if (m_LockObj != null) {
			m_LockObj.SetActive(act);
		}
	}
	
	/// <summary>
	/// When the badge is shown, it starts an opening scale. The call passes this object and the
	/// name NewScaleLoop1, and that method starts the looping scale.
	/// </summary>
	public void SetNewObj(bool act)
	{
		if (m_NewObj != null) {
			m_NewObj.SetActive(act);
			if (act)
			{
		        Common.UIOpenScale(m_NewObj, NewScaleStart, this.gameObject, true, 1f, 0f, "NewScaleLoop1");
			}
		}
	}
	
	/// <summary>
	/// The star frame and its "StarOn" child are switched separately, so a star can show as an
	/// unlit frame. The child is found before the frame is switched.
	/// </summary>
	public void SetStar01Obj(bool act, bool on = false)
	{
		Transform t = null;
		if (m_Star01 != null) 
		{
			t = m_Star01.transform.FindChild("StarOn");
			m_Star01.SetActive(act);
			if (t != null) t.gameObject.SetActive(on);
		}
	}
	
	public void SetStar02Obj(bool act, bool on = false)
	{
		Transform t = null;
		if (m_Star02 != null) 
		{
			t = m_Star02.transform.FindChild("StarOn");
			m_Star02.SetActive(act);
			if (t != null) t.gameObject.SetActive(on);
		}
	}

	public void SetStar03Obj(bool act, bool on = false)
	{
		Transform t = null;
		if (m_Star03 != null) 
		{
			t = m_Star03.transform.FindChild("StarOn");
			m_Star03.SetActive(act);
			if (t != null) t.gameObject.SetActive(on);
		}
	}
	
	/// <summary>
	/// Draws numbers of up to two digits with two sprites from CommonAtlas named "num_" plus a
	/// digit. The tens sprite is hidden for numbers under 10.
	/// </summary>
	public void SetNumberObj(bool act, int number)
	{
		Vector3 pos = Vector3.zero;
		string str = string.Empty;
		
		if (m_NumberObj1 != null) m_NumberObj1.gameObject.SetActive(act);
		if (m_NumberObj2 != null) m_NumberObj2.gameObject.SetActive(act);
		
		if ( number >= 10)
		{
			// Gets the tens digit from the zero-padded text. For example, 12 becomes "12" and
			// gives "1".
			str = string.Format("{0:D2}", number%100);
			str = str.Substring(0, 1);
			m_NumberObj1.SetSprite( CommonAtlas, CommonAtlas.GetIndexByName( "num_"+str ), false );
		}
		else
		{
			m_NumberObj1.gameObject.SetActive(false);
		}

		if (number >= 0)
		{
			// Gets the ones digit. For example, 12 % 10 is 2, which is padded to "02", and taking
			// the second character gives "2".
			str = string.Format("{0:D2}", number%10);
			str = str.Substring(1, 1);
			m_NumberObj2.SetSprite( CommonAtlas, CommonAtlas.GetIndexByName( "num_"+str ), false );
		}
		else
		{
			m_NumberObj2.gameObject.SetActive(false);
		}
		
		pos = m_NumberObj2.transform.localPosition;
		// The ones sprite moves to one of two fixed x positions, depending on whether a tens digit
		// sits beside it.
		if (number < 10)
		{
			pos.x = 1.147446f;
			m_NumberObj2.transform.localPosition = pos;
		}
		else
		{
			pos.x = 15.08805f;
			m_NumberObj2.transform.localPosition = pos;
		}
	}

    /// <summary>
    /// Reports the panel as locked when the lock cover is active. A panel with no "Lock" child also
    /// counts as locked.
    /// </summary>
    public bool CheckLock()
    {
        if (m_LockObj != null)
        {
            if (m_LockObj.activeSelf)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
	
	void NewScaleLoop1()
	{
        Common.UILoopScale(m_NewObj, NewScaleLoop, 0.5f, 0f);
	}

	void NewScaleLoop2()
	{
		
	}
}

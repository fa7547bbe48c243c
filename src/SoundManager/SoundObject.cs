/*
 * One pooled playback slot: Init instantiates a copy of a source prefab and grabs its AudioSource,
 * Play starts a clip, and Update, driven by SoundManager each frame, moves a small state machine
 * through fade-in, play, fade-out and crossfade. Release destroys the copy and Clear returns the
 * slot to READY, which is how SoundManager tells free slots from busy ones. Fade volumes scale
 * linearly from m_VolumeMax over m_FadeTimeMax seconds.
 */
using UnityEngine;

public class SoundObject
{

	/// <summary>
	/// READY marks a free slot; PAUSE is left only through Pause(false), and PAUSE is not handled
	/// in Update, so a paused slot does not fade.
	/// </summary>
	public enum STATE
	{
		READY,
		FADE_IN,
		PLAY,
		FADE_OUT,
		PAUSE,
		FADE2_OUT,
		NUM,
	}

	SoundManager.SOUND_KIND m_SoundKind;
	GameObject m_Object = null;
	AudioSource m_AudioSource = null;
	STATE m_State;
	STATE m_PrevState;
	float m_Volume;
	/// <summary>
	/// Peak volume for a fade-in, or the starting volume for a fade-out.
	/// </summary>
	float m_VolumeMax;
	float m_Pitch;
	float m_FadeTimeMax;
	float m_FadeTime;
	bool m_OneShotFlag;
	/// <summary>
	/// Advanced only for one-shot effects and compared with the clip length to detect their end.
	/// </summary>
	float m_PlayTime;
	float m_TimeLength;
	/// <summary>
	/// Clip and volume to switch to when a crossfade's fade-out reaches zero.
	/// </summary>
	AudioClip m_Fade2Clip;
	float m_Fade2Volume;

	string m_Key;

	public SoundObject()
	{
		Clear();
	}

	public void Clear()
	{
		m_SoundKind = SoundManager.SOUND_KIND.NUM;
		m_Object = null;
		m_AudioSource = null;
		m_State = STATE.READY;
		m_PrevState = m_State;
		m_Volume = 0.0f;
		m_VolumeMax = 0.0f;
		m_Pitch = 1.0f;
		m_FadeTime = 0.0f;
		m_FadeTimeMax = 0.0f;
		m_OneShotFlag = false;
		m_PlayTime = 0.0f;
		m_TimeLength = 0.0f;
		m_Fade2Clip = null;
		m_Fade2Volume = 0.0f;
		m_Key = string.Empty;
	}

	/// <summary>
	/// Works only on a READY slot. The state stays READY until Play, so a caller must follow a
	/// successful Init with Play.
	/// </summary>
	public bool Init(GameObject obj)
	{
		if (m_State != STATE.READY)
		{
			return false;
		}

		if (obj == null)
		{
			return false;
		}

		m_Object = Object.Instantiate(obj) as GameObject;
		if (m_Object == null)
		{
			return false;
		}

		m_AudioSource = m_Object.GetComponent<AudioSource>();
		if (m_AudioSource == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Stops sound, destroys the instantiated copy, then resets every field so the slot reads as
	/// READY again.
	/// </summary>
	public void Release()
	{
		if (m_AudioSource != null)
		{
			m_AudioSource.Stop();
			m_AudioSource = null;
		}

		if (m_Object != null)
		{
			Object.Destroy(m_Object);
			m_Object = null;
		}
		
		Clear();
	}

	/// <summary>
	/// Uses the instance ID of this slot's prefab copy; a free slot returns 0, which is also
	/// PlaySE's failure result.
	/// </summary>
	public int GetHandle()
	{
		if (m_Object == null)
		{
			return 0;
		}

		return m_Object.GetInstanceID();
	}

	/// <summary>
	/// Pausing records the prior state only when audio is actually playing, then sets PAUSE.
	/// Resuming restarts audio only from PAUSE, and only if it is not already playing, then
	/// restores the recorded state.
	/// </summary>
	public void Pause(bool flg)
	{
		if (flg)
		{
			if (IsReady())
			{
				return;
			}

			if (m_AudioSource.isPlaying)
			{
				m_PrevState = m_State;
				m_AudioSource.Pause();
			}
			SetState(STATE.PAUSE);
		}
		else
		{
			if (m_State != STATE.PAUSE)
			{
				return;
			}

			if (m_AudioSource.isPlaying == false)
			{
				m_AudioSource.Play();
				SetState(m_PrevState);
				m_PrevState = STATE.READY;
			}
		}

	}

	public bool IsReady()
	{
		if (m_State == STATE.READY)
		{
			return true;
		}

		return false;
	}

	public bool IsSounKind(SoundManager.SOUND_KIND kind)
	{
		if (m_SoundKind == kind)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Free slots never match, even if their key would.
	/// </summary>
	public bool IsSoundName(string str)
	{
		if (IsReady())
		{
			return false;
		}
		if (m_Key != str)
		{
			return false;
		}

		return true;
	}

	public bool IsPlayCheck(string str,ref float time)
	{
		if (IsReady())
		{
			return false;
		}

		if (m_Key == str)
		{
			time =  GetPlayTime();
			return true;
		}
		return false;
	}

	public float GetPlayTime()
	{
		return m_PlayTime;
	}

	/// <summary>
	/// Sets PLAY, then switches to FADE_IN with the source muted when fadeTime is positive.
	/// Non-looping effects go through PlayOneShot and track elapsed time against the clip length;
	/// everything else uses Play. Pitch carries over from the slot's current m_Pitch.
	/// </summary>
	public bool Play(SoundManager.SOUND_KIND kind, string key, AudioClip clip, float fadeTime, float volume, bool loop)
	{
		m_SoundKind = kind;
		m_FadeTime = fadeTime;
		m_FadeTimeMax = m_FadeTime;
		m_VolumeMax = volume;
		m_Volume = m_VolumeMax;
		m_Key = key;

		m_AudioSource.clip = clip;
		m_AudioSource.volume = m_Volume;
		m_AudioSource.pitch = m_Pitch;
		m_AudioSource.loop = loop;
        
		SetState(STATE.PLAY);

		if (m_FadeTime > 0.0f)
		{
			m_AudioSource.volume = 0.0f;
			SetState(STATE.FADE_IN);
		}

		if ((kind == SoundManager.SOUND_KIND.SE) && (loop == false))
		{
			m_OneShotFlag = true;

			m_PlayTime = 0.0f;

			m_TimeLength = clip.length;
			
			m_AudioSource.PlayOneShot(clip,1.0f);
		}
		else
		{
			m_AudioSource.Play();
		}

		return true;
	}

	/// <summary>
	/// A fade time of 0 or less releases the slot at once. Otherwise it fades out from the current
	/// volume, so stopping halfway through a fade-in at 0.3 fades from 0.3, not from the peak.
	/// </summary>
	public bool Stop(SoundManager.SOUND_KIND kind, float fadeTime)
	{
		if (IsReady())
		{
			return false;
		}

		if (IsSounKind(kind) == false)
		{
			return false;
		}

		if (fadeTime <= 0.0f)
		{
			Release();
			return true;
		}

		m_FadeTime = fadeTime;
		m_FadeTimeMax = m_FadeTime;

		m_VolumeMax = m_Volume;

		SetState(STATE.FADE_OUT);

		return true;
	}

	/// <summary>
	/// Also resets the fade peak, so a fade already running continues against the new volume.
	/// </summary>
	public bool SetVolume(float volume)
	{
		if (IsReady())
		{
			return false;
		}

		m_VolumeMax = volume;
		m_Volume = volume;

		m_AudioSource.volume = m_Volume;

		return true;
	}

	public bool SetPitch(float pitch)
	{
		if (IsReady())
		{
			return false;
		}

		//ピッチが大きすぎると止まるので制限かける
		if (pitch > 3.0f)
		{
			// For example, 5 becomes 3 and -4 becomes -3.
			pitch = 3.0f;
            if (Property.debugLog)
			{
				Debug.LogWarning("SetPitch pitch Error!!!" + pitch);
			}

		}

		if(pitch < -3.0f)
		{
			pitch = -3.0f;

			if (Property.debugLog)
			{
				Debug.LogWarning("SetPitch pitch Error!!!" + pitch);
			}

		}

		m_Pitch = pitch;

		m_AudioSource.pitch = m_Pitch;

		return true;
	}

	/// <summary>
	/// A zero fade, or a slot busy with another kind, restarts the slot directly with the new clip.
	/// Otherwise it fades out from the current volume and then fades the new clip in over the same
	/// duration. A second call during a crossfade restarts the timing from the current volume.
	/// </summary>
	public bool Fade2BGM(string str, AudioClip clip, float fadeTime, float volume)
	{
		if (fadeTime <= 0.0f)
		{
			Release();

			Init(SoundManager.GetBGMSource());

			Play(SoundManager.SOUND_KIND.BGM, str, clip, fadeTime, volume, true);

			return true;
		}

		//使用中でBGMじゃない。
		if (!IsReady() && !IsSounKind(SoundManager.SOUND_KIND.BGM))
		{
			Release();

			Init(SoundManager.GetBGMSource());

			Play(SoundManager.SOUND_KIND.BGM, str, clip, fadeTime, volume, true);
			
			return true;

		}


		m_FadeTime = fadeTime;
		m_FadeTimeMax = m_FadeTime;

		m_VolumeMax = m_Volume;
		m_Fade2Volume = volume;

		m_Fade2Clip = clip;

		m_Key = str;

		SetState(STATE.FADE2_OUT);

		return true;
	}

	public bool Fade2ENV(string str, AudioClip clip, float fadeTime, float volume)
	{
		if (fadeTime <= 0.0f)
		{
			Release();

			Init(SoundManager.GetEnvSource());

			Play(SoundManager.SOUND_KIND.ENV, str, clip, fadeTime, volume, true);

			return true;
		}

		//使用中でENVじゃない。
		if (!IsReady() && (!IsSounKind(SoundManager.SOUND_KIND.ENV)))
		{
			Release();

			Init(SoundManager.GetEnvSource());

			Play(SoundManager.SOUND_KIND.ENV, str, clip, fadeTime, volume, true);

			return true;

		}


		//前の音がFadeoutしてたら遷移イベントはキャンセルしてみよう
		if (m_State == STATE.FADE2_OUT)
		{
			m_Fade2Clip = clip;
			m_Fade2Volume = volume;
			m_Key = str;

			return true;
		}

		m_FadeTime = fadeTime;
		m_FadeTimeMax = m_FadeTime;
		m_VolumeMax = m_Volume;
		m_Fade2Volume = volume;
		m_Fade2Clip = clip;

		m_Key = str;

		SetState(STATE.FADE2_OUT);

		return true;
	}
    
	public void Update()
	{
		switch (m_State)
		{
			case STATE.FADE_IN:
				ExecFadeIn();
				break;
			case STATE.PLAY:
				ExecPlay();
				break;
			case STATE.FADE_OUT:
				ExecFadeOut();
				break;
			case STATE.FADE2_OUT:
				ExecFade2Out();
				break;
		}
	}

	/// <summary>
	/// Releases the slot when a one-shot effect has run its clip length, or when a non-looping
	/// source has stopped playing. It returns true so the caller skips any further work on the
	/// now-cleared slot.
	/// </summary>
	bool CheckSound()
	{
		if (m_OneShotFlag)
		{
			if (m_PlayTime >= m_TimeLength)
			{
				//ループが決まっていないので、ワンショットの時再生終了したかどうかしかチェックできない。
				Release();
				return true;
			}
		}
		else if ((m_AudioSource.loop == false) && (m_AudioSource.isPlaying == false))
		{
			Release();
			return true;
		}

		return false;
	}

	void ExecFadeIn()
	{
		if (m_OneShotFlag)
		{
			m_PlayTime += Time.deltaTime;
		}

		if (CheckSound())
		{
			return;
		}

		m_FadeTime -= Time.deltaTime;
		if (m_FadeTime < 0.0f)
		{
			m_FadeTime = 0.0f;
		}

		// For example, with a 2 s fade to 0.8, after 0.5 s the remaining time is 1.5, the rate is
		// 0.25 and the volume is 0.2. m_FadeTimeMax is positive here because Play enters FADE_IN
		// only for a positive fade time.
		float rate = (m_FadeTimeMax - m_FadeTime) / m_FadeTimeMax;

		m_Volume = (m_VolumeMax) * rate;

		m_AudioSource.volume = m_Volume;

		if (m_FadeTime <= 0.0f)
		{
			SetState(STATE.PLAY);
		}
	}

	void ExecPlay()
	{
		if (m_OneShotFlag)
		{
			m_PlayTime += Time.deltaTime;
			if (m_PlayTime >= m_TimeLength)
			{
				m_PlayTime = m_TimeLength;
			}
		}

		if (CheckSound())
		{
			return;
		}
		
	}

	void ExecFadeOut()
	{
		if (CheckSound())
		{
			return;
		}

		m_FadeTime -= Time.deltaTime;
		if (m_FadeTime < 0.0f)
		{
			m_FadeTime = 0.0f;
		}

		// The rate falls from 1 to 0; m_FadeTimeMax is positive because Stop releases directly for
		// fade times of 0 or less.
		float rate = (m_FadeTime) / m_FadeTimeMax;

		m_Volume = (m_VolumeMax) * rate;

		m_AudioSource.volume = m_Volume;

		if (m_FadeTime <= 0.0f)
		{
			Release();
		}

	}

	void ExecFade2Out()
	{
		if (CheckSound())
		{
			return;
		}

		m_FadeTime -= Time.deltaTime;
		if (m_FadeTime < 0.0f)
		{
			m_FadeTime = 0.0f;
		}

		float rate = (m_FadeTime) / m_FadeTimeMax;

		m_Volume = (m_VolumeMax) * rate;

		m_AudioSource.volume = m_Volume;

		if (m_FadeTime <= 0.0f)
		{
			// The new clip is started with m_FadeTimeMax as its fade time, so it fades in over the
			// same span the old clip took to fade out.
			if (!Play(m_SoundKind, m_Key, m_Fade2Clip, m_FadeTimeMax, m_Fade2Volume, true))
			{
				Release();
			}
		}

	}




	void SetState(STATE state)
	{
		m_State = state;
	}
	
	public void SetKind()
	{
		
	}

}

/*
 * Plays, crossfades, pauses and stops three kinds of audio (one-shot or looping effects,
 * background music and looping ambience) through one shared pool of 64 SoundObject slots.
 * Initialize copies the inspector clip tables into static preset arrays; every static Play, Fade,
 * Stop and Pause call then looks a name up in those presets, takes a free READY slot, and gives it
 * a fresh copy of the matching source prefab. Update must run each frame, because it is what
 * advances every slot's fades and frees slots whose sound has ended. Load and Release add clips to
 * or drop clips from the preset arrays at run time.
 */
using UnityEngine;

public class SoundManager : EL_Singleton<SoundManager>
{
	[System.Serializable]
	public class SoundKeyValuePair : EL_IDMapValue<string>, System.IComparable<SoundKeyValuePair>
	{
		public string ID;
		public AudioClip Object;
		public float Volume;
		public bool Loop;
		public int UniqueNumber;

		public SoundKeyValuePair()
		{
			ID = string.Empty;
			Object = null;
			Volume = 1.0f;
			Loop = false;
			UniqueNumber = -1;
		}

		public string GetID()
		{
		   return ID;
		}

		public int CompareTo(SoundKeyValuePair other)
		{
			return ID.CompareTo(other.ID);
		}
	}

	/// <summary>
	/// Only read in Initialize, which copies them into the static arrays the static API works on.
	/// </summary>
	public SoundKeyValuePair[] g_SEs;
	public SoundKeyValuePair[] g_BGMs;
	public SoundKeyValuePair[] g_ENVs;

	public enum SOUND_KIND
	{
		SE,
		BGM,
		ENV,
		NUM,
	}

	public GameObject g_BGMSource;
	public GameObject g_SESource;
	public GameObject g_EnvSource;
	static SoundKeyValuePair[] m_SEs = null;
	static SoundKeyValuePair[] m_BGMs = null;
	static SoundKeyValuePair[] m_ENVs = null;
	/// <summary>
	/// These start as empty arrays, so lookups before Initialize find nothing rather than throwing,
	/// and Load can grow them one slot at a time.
	/// </summary>
	static SoundSetting[] m_BGMPreSet = new SoundSetting[0];
	static SoundSetting[] m_SEPreSet = new SoundSetting[0];
	static SoundSetting[] m_ENVPreSet = new SoundSetting[0];

	static GameObject m_BGMSource = null;
	static GameObject m_SESource = null;
	static GameObject m_EnvSource = null;

	public static GameObject GetBGMSource()
	{
		return m_BGMSource;
	}

	public static GameObject GetSESource()
	{
		return m_SESource;
	}

	public static GameObject GetEnvSource()
	{
		return m_EnvSource;
	}
	
	private const int BufferSize = 64;
	/// <summary>
	/// A slot is free while its state is READY; effects, music and ambience all draw from this one
	/// pool, so once all 64 slots are busy, further play calls fail.
	/// </summary>
	public static SoundObject[] m_Object = new SoundObject[BufferSize];
	/// <summary>
	/// Remembered even when a play call fails or is disabled, so StopBGM/StopENV with no name and
	/// PauseAll act on the most recently requested track.
	/// </summary>
	static string m_LastBGMName = string.Empty;
	static string m_LastENVName = string.Empty;

	/// <summary>
	/// Builds one SoundSetting per inspector entry, copying clip, volume, ID and UniqueNumber. Loop
	/// is not read: music and ambience always loop, and effects take loop from the PlaySE argument.
	/// An empty table leaves the zero-length default array in place.
	/// </summary>
	protected override void Initialize()
	{
		m_SEs = g_SEs;
		m_BGMs = g_BGMs;
		m_ENVs =g_ENVs;

		for (int i = 0; i < m_Object.Length; i++)
		{
			m_Object[i] = new SoundObject();
		}

		m_BGMSource = g_BGMSource;
		m_SESource = g_SESource;
		m_EnvSource = g_EnvSource;

		if (m_BGMs.Length > 0)
		{
			m_BGMPreSet = new SoundSetting[m_BGMs.Length];
			for (int i = 0; i < m_BGMs.Length; i++)
			{
				m_BGMPreSet[i] = new SoundSetting();
				m_BGMPreSet[i].Sound = m_BGMs[i].Object;
				m_BGMPreSet[i].Volume = m_BGMs[i].Volume;
				m_BGMPreSet[i].Key = m_BGMs[i].ID;
				m_BGMPreSet[i].UniqueNumber = m_BGMs[i].UniqueNumber;
			}
		}

		if (m_SEs.Length > 0)
		{
			m_SEPreSet = new SoundSetting[m_SEs.Length];
			for (int i = 0; i < m_SEs.Length; i++)
			{
				m_SEPreSet[i] = new SoundSetting();
				m_SEPreSet[i].Sound = m_SEs[i].Object;
				m_SEPreSet[i].Volume = m_SEs[i].Volume;
				m_SEPreSet[i].Key = m_SEs[i].ID;
				m_SEPreSet[i].UniqueNumber = m_SEs[i].UniqueNumber;
			}
		}
		if (m_ENVs.Length > 0)
		{
			m_ENVPreSet = new SoundSetting[m_ENVs.Length];
			for (int i = 0; i < m_ENVs.Length; i++)
			{
				m_ENVPreSet[i] = new SoundSetting();
				m_ENVPreSet[i].Sound = m_ENVs[i].Object;
				m_ENVPreSet[i].Volume = m_ENVs[i].Volume;
				m_ENVPreSet[i].Key = m_ENVs[i].ID;
				m_ENVPreSet[i].UniqueNumber = m_ENVs[i].UniqueNumber;
			}
		}
		 
	}   

	void Update()
	{
		// サウンドポーズ
		if( Native.getSoundResume() == 0 )
		{
			AudioListener.pause = false;
			AudioListener.volume = 1.0f;
		}
		else
		{
			AudioListener.pause = true;
			AudioListener.volume = 0.0f;
		}

		// Each slot steps its own fade or end-of-clip check here, so without this loop fades never
		// progress and finished sounds never free their slots.
		for (int i = 0; i < m_Object.Length; i++)
		{
			m_Object[i].Update();
		}
	}


	/// <summary>
	/// Returns the first READY slot, or null when all 64 are busy; the slot stays READY until Play
	/// is called on it.
	/// </summary>
	static SoundObject GetWork()
	{

		for (int i = 0; i < m_Object.Length; i++)
		{
			if (m_Object[i].IsReady())
			{
				return m_Object[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Maps a UniqueNumber to its key, skipping entries whose clip is null. Returns an empty string
	/// when nothing matches.
	/// </summary>
	static string GetBGM(int uinqueNumber)
	{
		for (int i = 0; i < m_BGMPreSet.Length; i++)
		{
			if ((m_BGMPreSet[i] != null) && (m_BGMPreSet[i].Sound != null))
			{
				if (m_BGMPreSet[i].UniqueNumber == uinqueNumber)
				{
					return m_BGMPreSet[i].Key;
				}
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Entries with a null clip, such as ones emptied by Release, are skipped, so a released name
	/// also yields -1 until it is loaded again.
	/// </summary>
	static int GetBGM(string str)
	{
		for (int i = 0; i < m_BGMPreSet.Length; i++)
		{
			if ((m_BGMPreSet[i] != null) && (m_BGMPreSet[i].Sound != null))
			{
				if (m_BGMPreSet[i].Key == str)
				{
					return i;
				}
			}
		}

		return -1;
    }

	static int GetSE(string str)
	{
		for (int i = 0; i < m_SEPreSet.Length; i++)
		{
			if ((m_SEPreSet[i] != null) && (m_SEPreSet[i].Sound != null))
			{
				if (m_SEPreSet[i].Key == str)
				{
					return i;
				}
			}
		}

		return -1;
	}

	static int GetENV(string str)
	{
		for (int i = 0; i < m_ENVPreSet.Length; i++)
		{
			if ((m_ENVPreSet[i] != null) && (m_ENVPreSet[i].Sound != null))
			{
				if (m_ENVPreSet[i].Key == str)
				{
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Checks run in this order: enabled flag, name already playing, free slot, known name, clip
	/// present, prefab copy, then play. The first failure returns false.
	/// </summary>
	public static bool PlayBGM(string str, float fadeTime = 1f)
	{
		int buf = -1;
		AudioClip clip = null;
		SoundObject work = null;
		float volume = 1.0f;
		bool enable = false;

		enable = SaveData.save_field.bgm_enable;

		if (Property.debugLog)
		{
			Debug.Log("BGMEnable " + enable);
		}

		m_LastBGMName = str;

		if (enable == false)
		{
			return false;
		}

		//　使用中
		if (CheckPlay(str))
		{
			return false;
		}

		work = GetWork();
		if (work == null)
		{
			return false;
		}

		buf = GetBGM(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_BGMPreSet[buf].Sound;
		volume = m_BGMPreSet[buf].Volume;

		if (clip == null)
		{
			return false;
		}

		if (work.Init(m_BGMSource) == false)
		{
			return false;
		}

		if (work.Play(SOUND_KIND.BGM, str, clip, fadeTime, volume, loop:true) == false)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// An unknown number gives an empty key, which then fails the name lookup unless a preset ID is
	/// itself empty.
	/// </summary>
	public static bool FadeBGM(int uniqueNumber, float fadeTime = 1f)
	{
		string key =  GetBGM (uniqueNumber);
		return FadeBGM (key, fadeTime);
	}

	public static bool FadeBGM(string str, float fadeTime = 1f)
	{
		bool find = false;
		int buf = -1;
		AudioClip clip = null;
		float volume = 1.0f;
		bool enable = false;

		enable = SaveData.save_field.bgm_enable;

		m_LastBGMName = str;

		if (enable == false)
		{
			return false;
		}
	
		//　使用中
		if (CheckPlay(str))
		{
			return false;
		}

		buf = GetBGM(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_BGMPreSet[buf].Sound;
		volume = m_BGMPreSet[buf].Volume;

		if (clip == null)
		{
			return false;
		}

		// The first BGM slot is used whatever name it plays, so the new track crossfades out of
		// the current music. With no music slot busy, it falls back to a plain PlayBGM.
		for (int i = 0; i < m_Object.Length; i++)
		{
			if (m_Object[i].IsSounKind(SOUND_KIND.BGM))
			{
				find = true;
				buf = i;
				break;
			}
		}

		if (find == false)
		{
			return PlayBGM(str, fadeTime);
		}

		return m_Object[buf].Fade2BGM(str, clip, fadeTime, volume);
	}

	/// <summary>
	/// With no name given, the last requested track is used and then forgotten; an explicit name
	/// leaves m_LastBGMName untouched.
	/// </summary>
	public static bool StopBGM(string str = "", float fadeTime = 1f)
	{
		bool find = false;
		int buf = -1;
		AudioClip clip = null;

		if (str == string.Empty)
		{
			str = m_LastBGMName;
			m_LastBGMName = string.Empty;
		}

		if (!CheckPlay(str))
		{
			return false;
		}

		buf = GetBGM(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_BGMPreSet[buf].Sound;

		if (clip == null)
		{
			return false;
		}

		for (int i = 0; i < m_Object.Length; i++)
		{
			if ((m_Object[i].IsSounKind(SOUND_KIND.BGM)) && (m_Object[i].IsSoundName(str)))
			{
				find = true;
				buf = i;
				break;
			}
		}

		if (find == false)
		{
			return false;
		}

		return m_Object [buf].Stop (SOUND_KIND.BGM, fadeTime);
	}

	/// <summary>
	/// Unlike StopBGM, an empty name reads the last track without clearing it, so a later resume
	/// still finds it.
	/// </summary>
	public static bool PauseBGM(string str = "", bool pause = false)
	{
		bool find = false;
		bool enable = false;
		int buf = -1;
		AudioClip clip = null;

		enable = SaveData.save_field.bgm_enable;

		if (enable == false)
		{
			return false;
		}

		if (str == string.Empty)
		{
			str = m_LastBGMName;
		}

		if (!CheckPlay(str))
		{
			return false;
		}

		buf = GetBGM(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_BGMPreSet[buf].Sound;

		if (clip == null)
		{
			return false;
		}

		for (int i = 0; i < m_Object.Length; i++)
		{
			if ((m_Object[i].IsSounKind(SOUND_KIND.BGM)) && (m_Object[i].IsSoundName(str)))
			{
				find = true;
				buf = i;
				break;
			}
		}

		if (find == false)
		{
			return false;
		}

		m_Object[buf].Pause(pause);

		return true;
	}

	/// <summary>
	/// Same checks as FadeBGM, but only a busy ENV slot carrying this exact name is reused;
	/// otherwise it starts the track fresh through PlayENV.
	/// </summary>
	public static bool FadeENV(string str, float fadeTime = 1.0f)
	{
		bool find = false;
		int buf = -1;
		AudioClip clip = null;
		bool enable = false;
		float volume = 1.0f;

		enable = SaveData.save_field.env_enable;

		m_LastENVName = str;

		if (enable == false)
		{
			return false;
		}

		//　使用中
		if (CheckPlay(str))
		{
			return false;
		}

		buf = GetENV(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_ENVPreSet[buf].Sound;
		volume = m_ENVPreSet[buf].Volume;

		if (clip == null)
		{
			return false;
		}

		for (int i = 0; i < m_Object.Length; i++)
		{
			if (m_Object[i].IsSounKind(SOUND_KIND.ENV))
			{
				if (m_Object[i].IsSoundName(str))
				{
					find = true;
					buf = i;
					break;
				}
			}
		}

		if (find == false)
		{
			return PlayENV(str, fadeTime);
		}

		return m_Object[buf].Fade2ENV(str, clip, fadeTime, volume);
	}

	/// <summary>
	/// A default fade of 0 starts ambience at full preset volume at once.
	/// </summary>
	public static bool PlayENV(string str, float fadeTime = 0.0f)
	{
		int buf = -1;
		AudioClip clip = null;
		SoundObject work = null;
		float volume = 1.0f;
		bool enable = false;

		enable = SaveData.save_field.env_enable;

		m_LastENVName = str;

		if (enable == false)
		{
			return false;
		}

		//　使用中
		if (CheckPlay(str))
		{
			return false;
		}

		work = GetWork();
		if (work == null)
		{
			return false;
		}

		buf = GetENV(str);
		if (buf == -1)
		{
			return false;
		}

		clip = m_ENVPreSet[buf].Sound;
		volume = m_ENVPreSet[buf].Volume;

		if (clip == null)
		{
			return false;
		}

		if (work.Init(m_EnvSource) == false)
		{
			return false;
		}

		if (work.Play(SOUND_KIND.ENV, str, clip, fadeTime, volume, loop:true) == false)
		{
			return false;
		}

		return true;

	}

	/// <summary>
	/// Every busy slot with this name is asked to stop; SoundObject.Stop ignores slots that are not
	/// ENV, so an effect sharing the name keeps playing.
	/// </summary>
	public static void StopENV(string str = "", float fadeTime = 0.0f)
	{
		if (str == string.Empty)
		{
			str = m_LastENVName;
			m_LastENVName = string.Empty;
		}

		for (int i = 0; i < m_Object.Length; i++)
		{
			SoundObject work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.IsSoundName(str))
			{
				work.Stop(SOUND_KIND.ENV, fadeTime);
			}
		}
	}

	/// <summary>
	/// Pauses every busy slot with this name, whatever its kind.
	/// </summary>
	public static void PauseENV(string str = "", bool pause = false)
	{
		bool enable = false;

		enable = SaveData.save_field.env_enable;

		if (enable == false)
		{
			return;
		}

		if (str == string.Empty)
		{
			str = m_LastENVName;
		}

		for (int i = 0; i < m_Object.Length; i++)
		{
			SoundObject work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.IsSoundName(str))
			{
				work.Pause(pause);
			}
		}
	}

	/// <summary>
	/// Returns the slot's handle on success and 0 on any failure; a negative volume means use the
	/// preset volume.
	/// </summary>
	public static int PlaySE(string str, float volume = -1f, float fadeTime = 0.0f, bool loop = false)
	{
		int buf = -1;
		AudioClip clip = null;
		SoundObject work = null;
		float count = 0;
		bool enable = SaveData.save_field.se_enable;

		if (enable == false)
		{
			return 0;
		}

		work = GetWork();
		if (work == null)
		{
			return 0;
		}

		buf = GetSE(str);
		if (buf == -1)
		{
			return 0;
		}

		// This blocks a non-looping replay while the newest instance of the same name has played
		// for less than 0.5 s. For example, a copy at 0.2 s returns 0, and a copy at 0.7 s lets a
		// second one start. Only one-shot effects advance their play time; other instances report
		// 0.
		if ((CheckPlay(str, ref count)) && (loop == false) && (count < 0.5f))
		{
			return 0;
		}

		clip = m_SEPreSet[buf].Sound;
		
		// A negative volume, the default -1, selects the preset volume; 0 or above is used as
		// given.
		if (volume < 0.0f)
		{
			volume =  m_SEPreSet[buf].Volume;
		}
		

		if (clip == null)
		{
			return 0;
		}
		
		if (work.Init(m_SESource) == false)
		{
			return 0;
		}

		if (work.Play(SOUND_KIND.SE, str, clip, fadeTime, volume, loop) == false)
		{
			return 0;
		}
		
		return work.GetHandle(); 
	}

	/// <summary>
	/// Only the first slot with this handle is stopped.
	/// </summary>
	public static bool StopSE(int handle,float fade = 0.0f)
	{
		SoundObject work = null;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.GetHandle() == handle)
			{
				work.Stop(SOUND_KIND.SE, fade);
				return true;
			}
		}

		return false;
	}

	public static bool SetVolume(int handle,float volume)
	{
		SoundObject work = null;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.GetHandle() == handle)
			{
				work.SetVolume(volume);
				return true;
			}
		}

		return false;
	}

	public static bool SetPitch(int handle, float pitch)
	{
		SoundObject work = null;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.GetHandle() == handle)
			{
				work.SetPitch(pitch);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Applies the pitch to every busy slot with this name and reports whether any matched.
	/// </summary>
	public static bool SetPitch(string str, float pitch)
	{
		SoundObject work = null;
		bool find = false;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.IsSoundName(str))
			{
				work.SetPitch(pitch);
				find = true;
			}
		}

		return find;
	}

	public static bool PauseSE(int handle, bool pause)
	{
		SoundObject work = null;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.GetHandle() == handle)
			{
				work.Pause(pause);
				return true;
			}
		}

		return false;
	}
	//str で正確なものを探す
	public static void StopSE(string str, float fade = 0.0f)
	{
		SoundObject work = null;

		for (int i = 0; i < m_Object.Length; i++)
		{
			work = m_Object[i];

			if (work == null)
			{
				continue;
			}

			if (work.IsSoundName(str))
			{
				work.Stop(SOUND_KIND.SE, fade);
			}
		}
	}

	/// <summary>
	/// Passing true stops music and ambience at once; passing false restarts the remembered names
	/// with no fade. Stopping through an explicit name keeps m_LastBGMName and m_LastENVName, which
	/// is what lets the resume branch find them. Effects are left alone either way.
	/// </summary>
	public static void PauseAll(bool flg)
	{
		if (!flg)
		{	// BGM
			if (m_LastBGMName != string.Empty)
			{
				FadeBGM(m_LastBGMName, 0f);
			}
			// ENV
			if (m_LastENVName != string.Empty)
			{
				PlayENV(m_LastENVName, 0f);
			}
		}
		else
		{	// BGM
			if (m_LastBGMName != string.Empty)
			{
				StopBGM(m_LastBGMName, 0f);
			}
			// ENV
			if (m_LastENVName != string.Empty)
			{
				StopENV(m_LastENVName, 0f);
			}
		}
	}

	/// <summary>
	/// Releases every slot at once, destroying its audio object, and forgets both remembered names.
	/// </summary>
	public static void StopAll()
	{
		m_LastENVName = string.Empty;
		m_LastBGMName = string.Empty;

		for (int i = 0; i < m_Object.Length; i++)
		{
			SoundObject work = m_Object[i];

			work.Release();
		}

	}

	/// <summary>
	/// Slots of any other kind, and free slots, return early inside SoundObject.Stop.
	/// </summary>
	public static void Stop(SOUND_KIND kind, float fadeTime)
	{
		for (int i = 0; i < m_Object.Length; i++)
		{
			m_Object[i].Stop(kind, fadeTime);
		}
	}

	//プレイ中かチェック
	public static bool CheckPlay(string str)
	{
		float count = 0;

		for (int i = 0; i < m_Object.Length; i++)
		{
			if (m_Object[i].IsPlayCheck(str,ref count))
			{
				return true;
			}
		}

		return false;
	}
	//プレイ中かだけじゃなくて該当する音の再生時間をとってくる。
	public static bool CheckPlay(string str, ref float time)
	{
		float count = 0;
		float retime = 1000.0f;
		bool anser = false;

		for (int i = 0; i < m_Object.Length; i++)
		{
			if (m_Object[i].IsPlayCheck(str, ref count))
			{
				if (count < retime)
				{
					retime = count;
					time = retime;
					anser = true;
				}

			}
		}

		return anser;
	}


	public static bool LoadBGM(string str)
	{
		// The folder prefix only picks the resource path; Load strips it, so the key stays the
		// bare name.
		return Load("BGM/" + str, ref m_BGMPreSet);
    }

	public static bool LoadSE(string str)
	{
		return Load("SE/" + str, ref m_SEPreSet);

    }

	public static bool LoadENV(string str)
	{
		return Load("ENV/" + str, ref m_ENVPreSet);

    }

	/// <summary>
	/// For example, "SE/Hit" loads "Sound/SE/Hit" under key "Hit". An existing entry with that key
	/// is reloaded only if its clip was released. Otherwise the clip goes into the first null slot,
	/// and the array grows by one when none is free, so a first load into an empty array makes it
	/// length 1.
	/// </summary>
	static bool Load(string str, ref SoundSetting[] buff)
	{
		AudioClip audioClip = null;
		bool find = false;
		// 再生はフォルダの付かない名前で探すので、キーはその名前
		string key = str.Substring(str.IndexOf('/') + 1);

		if (buff != null)
		{
			for (int i = 0; i < buff.Length; i++)
			{
				if (buff[i] == null)
				{
					continue;
				}

				if ((buff[i].Key == key))
				{
					// 解放済みなら読み直す
					if (buff[i].Sound == null)
					{
						buff[i].Sound = (AudioClip)Resources.Load("Sound/" + str, typeof(AudioClip));
					}
					return (buff[i].Sound != null);
				}
			}
		}

		audioClip = (AudioClip)Resources.Load("Sound/" + str, typeof(AudioClip));
		if (audioClip == null)
		{
			return false;
		}

		// 空きが無ければ一つ広げる
		if (System.Array.IndexOf(buff, null) < 0)
		{
			System.Array.Resize(ref buff, buff.Length + 1);
		}

		for (int i = 0; i < buff.Length; i++)
		{
			if (buff[i] == null)
			{
				find = true;
				buff[i] = new SoundSetting();
				buff[i].Key = key;
				buff[i].Sound = audioClip;
				break;
			}
		}

		if (find == false)
		{
			Resources.UnloadAsset(audioClip);
			audioClip = null;
			return false;
		}


		audioClip = null;
		return true;
	}


	public static bool ReleaseBGM(string str)
	{
		// The track is stopped at once before its clip reference is dropped.
		StopBGM(str ,0.0f);

		return Release("BGM/" + str, ref m_BGMPreSet);

    }

	public static bool ReleaseSE(string str)
	{
		StopSE(str,0.0f);

		return Release("SE/" + str, ref m_SEPreSet);

    }

	public static bool ReleaseENV(string str)
	{
		StopENV(str, 0.0f);

		return Release("ENV/" + str, ref m_ENVPreSet);
    }

	/// <summary>
	/// Only the clip is cleared; the entry and key stay, so lookups skip it and a later Load
	/// refills the same slot.
	/// </summary>
	static bool Release(string str, ref SoundSetting[] buff)
	{

		if (buff != null)
		{
			for (int i = 0; i < buff.Length; i++)
			{
				if (buff[i] == null)
				{
					continue;
				}

				if ((buff[i].Key == str.Substring(str.IndexOf('/') + 1)))
				{
					buff[i].Sound = null;
					return true;
				}
			}
		}

		return false;
	}
}

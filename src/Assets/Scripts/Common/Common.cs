/*
 * Static helpers shared across scenes. They cover input from the first touch or the left mouse
 * button with camera raycasts into the world, small vector geometry (projection onto a line, side
 * tests, an up/forward frame around the world X axis), shuffling and weighted random picks, curve
 * evaluation, legacy animation playback and iTween UI tweens. No method keeps state of its own.
 * The effect helpers work on caller-owned GameObject arrays whose null slots mark free entries, so
 * CreateEffect fills what ReleaseEffect empties. GetRaycastPoint builds on ScreenToRaycast,
 * GetCalcUpper on GetWorldUpper and PointSegmentPosition, and Bezier on combi.
 */
using UnityEngine;

public static class Common{

	/// <summary>
	/// バイブレーションEnable時にバイブレーション振動
	/// </summary>
	public static void Vibrate(){
		// The save setting is read on every call, so changing it takes effect on the next
		// vibration.
		bool enable = ( SaveData.save_field.vibrate_enable);
		if( enable){
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// リソースの解放、GCを発生させる
	/// </summary>
	public static void GarbageCollection(){
		Resources.UnloadUnusedAssets();		// キャッシュ済みリソースの解放
		System.GC.Collect();				// GC発生
	}

	/// <summary>
	/// カメラ位置からRay、RayHit情報を元に指定オブジェ中の最前面情報を返す
	/// </summary>
	/// <returns>The near object.</returns>
	/// <param name="cam">Cam.</param>
	/// <param name="pos">Position.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="tagStr">Tag string.</param>
	/// <param name="layerMask">Layer mask.</param>
	public static GameObject RaycastNearObject(Camera cam,Vector3 pos,float distance,string tagStr,int layerMask)
	{
		// num ends as the index just past the first matching hit, so the second loop only looks at
		// later hits.
		int num = 0;
		GameObject	obj1 = null;
		RaycastHit[] hits;							// タッチ用Ray
		Ray ray = cam.ScreenPointToRay(pos);			// スクリーンからカメラ位置に向ってRay生成
		hits = Physics.RaycastAll(ray, distance, layerMask);	// Ray当たり判定(全体)
		if(hits.Length > 0)
		{
			for(int i = 0;i < hits.Length;i++)
			{
				num++;
				// An empty tagStr makes every hit match.
				if(hits[i].transform.tag == tagStr || tagStr == string.Empty)
				{
					obj1 = hits[i].transform.gameObject;
					break;
				}
			}
		}

		// No hit at all, or no hit carrying the tag, returns null.
		if(obj1 == null)
		{
			return obj1;
		}

		// Among the remaining matches, the object with the smallest world z position wins; this
		// compares object positions, not hit distances along the ray. Example: matches at z 5 and
		// then z 2 return the z 2 object.
		for(int i = num;i < hits.Length;i++)
		{
			if(hits[i].transform.tag == tagStr || tagStr == string.Empty)
			{
				if(obj1.transform.position.z > hits[i].transform.position.z)
				{
					obj1 = hits[i].transform.gameObject;
				}
			}
		}

		return obj1;
	}

	/// <summary>
	/// Projects pos onto the infinite line through seg1 and seg2; t is not clamped, so the result
	/// can lie outside the segment. Example: seg1 (0,0,0), seg2 (2,0,0), pos (1,1,0) give a dot of
	/// 2 over a squared length of 4, so t is 0.5 and the point is (1,0,0).
	/// </summary>
	public static Vector3 PointSegmentPosition(Vector3 pos,Vector3 seg1,Vector3 seg2)
	{
		float t;
		Vector3 v = seg2 - seg1;
		Vector3 v2 = pos - seg1;

		// If seg1 equals seg2 the divisor is zero and the float division yields NaN components.
		t = (Vector3.Dot(v,v2) / (v.x * v.x + v.y * v.y + v.z * v.z));
		Vector3 vec = v * t;
		vec = vec + seg1;
		return vec;
	}

	/// <summary>
	/// Returns 1 when pos1 lies on or in front of the plane through pos2 with this normal, and 0
	/// when it lies behind. Only the sign of the dot product is used, so the normal need not be
	/// unit length.
	/// </summary>
	public static int PointPolySide(Vector3 pos1,Vector3 pos2,Vector3 normal)
	{
		float dot = 0.0f;
		Vector3 v = Vector3.zero;
		v = pos1 - pos2;
		dot = Vector3.Dot(v,normal);
		if(dot > 0.0f)
		{
			return 1;
		}
		else if(dot < 0.0f)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns the length of the cross product, which equals the distance from pos to the line
	/// times the length of seg2 - seg1. Example: seg1 (0,0,0), seg2 (2,0,0), pos (1,3,0) give 6,
	/// not 3.
	/// </summary>
	public static float PointLineSideFloat(Vector3 pos,Vector3 seg1,Vector3 seg2)
	{
		Vector3 vRet = Vector3.zero;
		Vector3 v = Vector3.zero;
		Vector3 v2 = Vector3.zero;
	
		v = seg2- seg1;
		v2 = pos - seg1;
		vRet = Vector3.Cross(v,v2);
		return vRet.magnitude;
	}

	/// <summary>
	/// Side test in the XY plane using only the z of the cross product. A pos counterclockwise from
	/// seg1→seg2, or on the line, gives 1; clockwise gives 0. Example: seg1 at the origin, seg2
	/// (1,0,0), pos (0,1,0) give z 1, so 1 is returned.
	/// </summary>
	public static int PointLineSide(Vector3 pos,Vector3 seg1,Vector3 seg2)
	{
		Vector3 vRet = Vector3.zero;
		Vector3 v = Vector3.zero;
		Vector3 v2 = Vector3.zero;
		
		v = seg2- seg1;
		v2 = pos - seg1;
		vRet = Vector3.Cross(v,v2);
		if(vRet.z >= 0.0f)
		{
			return 1;
		}
		else if(vRet.z <= 0)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Returns the unit vector from the axis through center along v1 out to pos, using
	/// PointSegmentPosition to find the nearest axis point. For a pos on the axis the difference is
	/// zero, and Unity's Normalize then returns the zero vector.
	/// </summary>
	public static Vector3 GetWorldUpper(Vector3 pos,Vector3 center,Vector3 v1)
	{
		Vector3 seg1 = Vector3.zero,seg2 = Vector3.zero;
		Vector3 vPoint = Vector3.zero;
		Vector3 v2 = Vector3.zero;
		Vector3 vRes = Vector3.zero;

		seg1 = center;
		seg2 = seg1;
		seg2 += v1;
		vPoint = PointSegmentPosition(pos,seg1,seg2);
		v2 = pos - vPoint;
		vRes = Vector3.Normalize(v2);
		return vRes;
	}

	/// <summary>
	/// seg2 - center is just v1, so this returns Cross(v1, upper), not normalised.
	/// </summary>
	public static Vector3 GetWorldFoward(Vector3 upper,Vector3 center,Vector3 v1)
	{
		Vector3 seg2 = Vector3.zero;
		seg2 = center;
		seg2 += v1;
		return Vector3.Cross(seg2 - center,upper);		
	}

	/// <summary>
	/// Builds an up/forward pair around an axis through center that is fixed to world X; with
	/// centerDisable it gives world up and forward instead. It always returns true. Example: center
	/// at the origin and pos (0,2,0) give upper (0,1,0) and forward Cross((1,0,0),(0,1,0)) =
	/// (0,0,1).
	/// </summary>
	public static bool GetCalcUpper(Vector3 pos,Vector3 center,bool centerDisable,ref Vector3 ref_upper,ref Vector3 ref_forward)
	{
		Vector3 v1 = Vector3.zero;
		Vector3 v2 = Vector3.zero;
		Vector3 upper = Vector3.up;
		Vector3 foward = Vector3.forward;
		
		v1.x = 1;
		if(centerDisable == true)
		{
			upper = Vector3.up;
			foward = Vector3.forward;
		}
		else
		{
			upper = GetWorldUpper(pos,center,v1);
			
			v2 = center;
			v2 += v1;
			// Same value as GetWorldFoward, but normalised.
			foward = Vector3.Cross(v2 - center,upper);
			foward = Vector3.Normalize(foward);
		}

		ref_upper = upper;
		ref_forward = foward;
		return true;
	}

	/// <summary>
	/// In-place Fisher-Yates shuffle using Unity's random state. A null array, or one with one
	/// element or fewer, is left unchanged.
	/// </summary>
	public static void ArrayShuffle(ref int[] array)
	{
		int work = 0;
		if(array == null)
		{
			return;
		}
		if(array.Length <= 1)
		{
			return;
		}
		for(int i = 0;i < array.Length-1;i++)
		{
			// Integer Random.Range excludes its max, so range runs from 0 to Length-i-1 and
			// i+range stays in bounds. The last index is not visited because it could only swap
			// with itself.
			int range = Random.Range(0,array.Length - i);
			work = array[i];
			array[i] = array[i + range];
			array[i + range] = work;
		}
	}

	/// <summary>
	/// Weighted pick that returns an index with chance roughly proportional to its weight in data.
	/// A length of -1 means the whole array.
	/// </summary>
	public static int Dice(int[] data,int length)
	{
		int seg = 0;
		int seg2 = -1;

		if(length == -1)
		{
			length = data.Length;
		}
		
		for(int i = 0;i < length;i++)
		{
			seg += data[i];
		}
		
		// The float Random.Range can return 1.0, so num runs from 0 up to the total weight,
		// truncated toward zero.
		int num = (int)((double)Random.Range(0.0f,1.0f) * (double)seg);
		
		seg = 0;
		for(int i = 0;i < length;i++)
		{
			seg = seg + data[i];
			// The first index whose running total reaches num wins. Example: weights {1,3} with
			// random 0.5 give a total of 4 and num 2; index 0 sums to 1, index 1 reaches 4, so 1
			// is returned. A num of 0 returns index 0 even if its weight is 0.
			if(seg >= num)
			{
				seg2 = i;
				break;
			}
		}
		// -1 is returned only when no running total reaches num, for example when length is 0.
		return seg2;
	}

	/// <summary>
	/// Scrolls the y of a UV offset by mag per second and wraps it back into 0..1. Example: y 0.9,
	/// mag 0.5 and deltaTime 0.4 give 1.1, which wraps to 0.1.
	/// </summary>
	public static Vector2 UVAnimation(Vector2 v1,float mag)
	{
		v1.y += mag * Time.deltaTime;
		
		if(v1.y <= 0.0f)
		{
			// C# % keeps the sign of the dividend, so -0.3 stays -0.3 and adding 1 gives 0.7. An
			// exact 0 becomes 1 here and is wrapped back to 0 by the next check.
			v1.y = v1.y % 1.0f;
			v1.y = 1.0f + v1.y;
		}
		
		if(v1.y >= 1.0f)
		{
			v1.y = v1.y % 1.0f;
		}
		return v1;
	}
	
	/// <summary>
	/// Evaluates a Bezier curve of any degree in Bernstein form: each point is weighted by C(n,i)
	/// t^i (1-t)^(n-i), with n one less than the point count. Example: three points at t 0.5 get
	/// weights 0.25, 0.5 and 0.25. An empty array returns the zero vector.
	/// </summary>
	public static Vector3 Bezier(Vector3[] pt,float t)
	{
		Vector3 vRet = Vector3.zero;
		
		int n = pt.Length - 1;
		
		for( int i = 0; i < pt.Length; i++ )
		{
			vRet = vRet + (pt[i] * combi( n, i ) * Mathf.Pow(t, i) * Mathf.Pow (1 - t, n - i));
		}
		
		
		return vRet;
	}
	
	
	/// <summary>
	/// Builds the binomial coefficient C(m,n) step by step. Each partial product is itself a
	/// binomial coefficient, so the integer division is exact. Example: combi(4,2) gives 4/1 = 4,
	/// then 4*3/2 = 6.
	/// </summary>
	private static float combi(int m,int n)
	{
		int i;
		int a = 1;
		i = m;
		for( int j = 1; j <= n; j++ )
		{
			a = a * i / j;
			i--;
		}
		
		return a;
	}
	
	
	/// <summary>
	/// Cubic Hermite curve from sPos to dPos with end tangents sVel and dVel, for time 0 to 1. At
	/// time 0 only H1 is 1, giving sPos; at time 1 only H2 is 1, giving dPos.
	/// </summary>
	public static Vector3 Ferguson(Vector3 sPos,Vector3 dPos,Vector3 sVel, Vector3 dVel, float time)
	{
		Vector3 pos = Vector3.zero;
		float x1 = Mathf.Pow(time, 3);
		float x2 = Mathf.Pow(time, 2);
		float x3 = time;
		float x4 = 1.0f;
		
		float H1 = x1 *  2.0f + x2 * -3.0f + x3 *  0.0f + x4 *  1.0f;
		float H2 = x1 * -2.0f + x2 *  3.0f + x3 *  0.0f + x4 *  0.0f;
		float H3 = x1 *  1.0f + x2 * -2.0f + x3 *  1.0f + x4 *  0.0f;
		float H4 = x1 *  1.0f + x2 * -1.0f + x3 *  0.0f + x4 *  0.0f;
		
		pos.x = sPos.x * H1 + dPos.x * H2 + sVel.x * H3 + dVel.x * H4;
		pos.y = sPos.y * H1 + dPos.y * H2 + sVel.y * H3 + dVel.y * H4;
		pos.z = sPos.z * H1 + dPos.z * H2 + sVel.z * H3 + dVel.z * H4;
		return pos;
	}

	/// <summary>
	/// Moves the origin from the screen's lower-left corner to its centre, adds width and height as
	/// offsets, then scales so that the full screen height spans 800 units. Example: on a 1000 by
	/// 1600 screen, pos (1000,1600) with zero offsets becomes (500,800), then (250,400) after
	/// scaling by 0.5.
	/// </summary>
	public static Vector3 GetScreenPosition(Vector3 pos,float width,float height)
	{
		Vector3 p = pos;
		float scaleFactor = 800.0f / Screen.height;
		p.x = p.x - Screen.width / 2.0f + width;
		p.y = p.y - Screen.height / 2.0f + height;

		p.x = p.x * scaleFactor;
		p.y = p.y * scaleFactor;
		return p;
	}

	/// <summary>
	/// pos is written only when the line hits something in layerMask.
	/// </summary>
	public static bool GetLinecastPoint(LayerMask layerMask, ref Vector3 pos,Vector3 start,Vector3 end)
	{
		RaycastHit hit;
		
		if(Physics.Linecast(start,end,out hit,(int)layerMask) == false)
		{
			return false;
		}
		
		pos = hit.point;
		return true;
	}

	/// <summary>
	/// Touch input takes priority over the mouse; mouse press, release and hold are checked in that
	/// order and map to Began, Ended and Moved. compe shifts the screen point before the raycast.
	/// phase is written even when the raycast misses, but pos is written only on a hit. Returns
	/// false when there is no input.
	/// </summary>
	public static bool GetRaycastPoint(Camera cam,LayerMask layerMask, ref Vector3 pos,ref TouchPhase phase,Vector2 compe)
	{
		Vector3 pointPos = Vector3.zero;

		if(Input.touchCount > 0)
		{
			pointPos = Input.GetTouch(0).position;
			phase = Input.GetTouch(0).phase;
		}
		else if(Input.GetMouseButtonDown(0))
		{
			pointPos = Input.mousePosition;
			phase = TouchPhase.Began;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			pointPos = Input.mousePosition;
			phase = TouchPhase.Ended;
		}
		else if(Input.GetMouseButton(0))
		{
			pointPos = Input.mousePosition;
			phase = TouchPhase.Moved;
		}
		else
		{
			return false;
		}

		pointPos.x = pointPos.x + compe.x;
		pointPos.y = pointPos.y + compe.y;
		
		if(ScreenToRaycast(cam, ref pointPos, layerMask) == false)
		{
			return false;
		}
		
		pos = pointPos;
		return true;
	}

	/// <summary>
	/// Casts up to 1000 units. On a hit, touchpos is replaced by the world hit point; otherwise it
	/// keeps the screen point.
	/// </summary>
	public static bool ScreenToRaycast(Camera cam, ref Vector3 touchpos, LayerMask layerMask)
	{
		RaycastHit hit;
		Ray ray = cam.ScreenPointToRay(touchpos);
		
		if(Physics.Raycast(ray, out hit, 1000, (int)layerMask) == false)
		{
			return false;
		}
		
		touchpos = hit.point;
		return true;
	}

	/// <summary>
	/// ボタン、インターフェースPress判定
	/// </summary>
	public static bool IsButtonPress()
	{
		// Only the first touch is checked, and a left mouse press this frame counts as well.
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				return true;
			}
		}
		if(Input.GetMouseButtonDown(0))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Release counterpart of IsButtonPress: true when the first touch ends or the left mouse
	/// button is released this frame.
	/// </summary>
	public static bool IsButtonUp()
	{
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				return true;
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 即時オブジェ削除
	/// </summary>
	/// <param name="obj">Object.</param>
	public static void ReleaseEffect(ref GameObject[] obj)
	{
		// Slots are set to null so CreateEffect can reuse them; Unity performs the Destroy itself
		// at the end of the frame.
		for(int i = 0;i < obj.Length;i++)
		{
			if(obj[i] != null)
			{
				GameObject.Destroy(obj[i]);
				obj[i] = null;
			}
		}
	}

	/// <summary>
	/// 各オブジェパーティクルポーズ状態設定
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	/// <param name="obj">Object.</param>
	public static void SetPauseEffect(bool pause,ref GameObject[] obj)
	{
		// Pausing disables each legacy ParticleEmitter component; objects without one are skipped.
		ParticleEmitter Res = null;
		
		for(int i = 0;i < obj.Length;i++)
		{
			if(obj[i] != null)
			{
				Res = obj[i].GetComponent<ParticleEmitter>();
				if(Res != null)
				{
					if(pause == true)
					{
						Res.enabled = false;
					}
					else
					{
						Res.enabled = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// 各オブジェパーティクルのクリエイト
	/// </summary>
	/// <returns><c>true</c>, if effect was created, <c>false</c> otherwise.</returns>
	/// <param name="inst">Instance.</param>
	/// <param name="cr">Cr.</param>
	/// <param name="obj">Object.</param>
	public static bool CreateEffect(GameObject inst,ref GameObject cr,ref GameObject[] obj)
	{
		// cr receives the new instance. When inst is null or no slot is free, false is returned
		// and both cr and the array stay untouched.
		bool bRet = false;
		int i = 0;
		
		if(inst == null)
		{
			return false;
		}
		
		// Only the first null slot is filled, so the array length caps how many effects exist at
		// once.
		for(i = 0;i < obj.Length;i++)
		{
			if(obj[i] == null)
			{
				obj[i] = GameObject.Instantiate(inst) as GameObject;
				cr = obj[i];
				bRet = true;
				break;
			}
		}
		return bRet;
	}

	/// <summary>
	/// Replaces whatever obj held: the old instance is destroyed before the new one is created and
	/// placed at pos.
	/// </summary>
	public static bool ReqParticle(GameObject particle, ref GameObject obj, Vector3 pos)
	{
		if(particle == null)
		{
			return false;
		}
		
		if(obj != null)
		{
			GameObject.Destroy(obj);
			obj = null;
		}

		obj = GameObject.Instantiate(particle) as GameObject;

		if(obj == null)
		{
			return false;
		}
		
		obj.transform.position = pos;
		return true;
	}

	/// <summary>
	/// Replaying the clip already named in refName stops all clips and restarts it from 0. A
	/// different clip is rewound and cross-faded in over time seconds. refName is updated and true
	/// is returned even when the clip is missing.
	/// </summary>
	public static bool PlayAnim (Animation anim,string animName,ref string refName,float time)
	{
		if(Property.debugLog == true)
		{
			if(refName == animName)
			{
				Debug.Log("Player::PlayAnim " + refName);
			}
			
			if(anim.GetClip(animName) == null)
			{
				Debug.Log("Player::Not Found Anim " + animName);
			}
		}

		if(refName == animName)
		{
			anim.Stop();
			if(anim.GetClip(animName) != null)
			{
				anim[animName].time = 0;
				anim.Play(animName,PlayMode.StopAll);
			}
		}
		else
		{
			if(anim.GetClip(animName) != null)
			{
				anim[animName].time = 0;
				anim.CrossFade(animName,time);
			}
		}
		
		refName = animName;
		return true;
	}

	/// <summary>
	/// A missing clip counts as finished; otherwise the clip is finished once its normalizedTime
	/// reaches 1.
	/// </summary>
	public static bool IsAnimFinish(Animation anim,string animName)
	{
		if(anim.GetClip(animName) == null)
		{
			if(Property.debugLog == true)
			{
				Debug.Log("Player IsAnimFinish Error!!! " + animName);
			}
			return true;
		}

		if(anim[animName].normalizedTime >= 1.0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets the wrap mode on the clip found by name; returns false when no such clip exists.
	/// </summary>
	public static bool SetAnimationMode(ref Animation anim,string name, WrapMode mode)
	{
		AnimationClip retclip = null;
		
		retclip = anim.GetClip(name);
		if(retclip != null)
		{
			retclip.wrapMode = mode;
			return true;
		}
		return false;
	}

	/// <summary>
	/// With child true, the layer is applied to the whole hierarchy, because child is passed down
	/// each recursive call. Returns false only for a null obj.
	/// </summary>
	public static bool SetLayer(GameObject obj,int layer,bool child = true)
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.layer = layer;
		
		if(child == true)
		{
			for(int i = 0;i < obj.transform.GetChildCount();i++)
			{
				Common.SetLayer(obj.transform.GetChild(i).gameObject,layer,child);
			}
		}
		return true;
	}

	/// <summary>
	/// Opens from pos.Default to pos.Open.
	/// </summary>
	public static bool UIOpen(GameObject obj,UIPosition pos,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnOpened")
	{
		return UIOpen(obj,pos.Default,pos.Open,target,compFlag,time,delay,method);
	}
	
	/// <summary>
	/// Snaps obj to start in local space, then tweens to end with ease-out over time seconds after
	/// delay. method on target is called at the end only when compFlag is set and target is not
	/// null.
	/// </summary>
	public static bool UIOpen(GameObject obj,Vector3 start,Vector3 end,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnOpened")
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.transform.localPosition = start;
		
		if(compFlag == true && target != null)
		{
			iTween.Init(obj);
			iTween.MoveTo(obj,iTween.Hash("position",end,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad,"oncompletetarget",target,"oncomplete",method));	
		}
		else
		{
			iTween.Init(obj);
			iTween.MoveTo(obj,iTween.Hash("position",end,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		}
		return true;
	}
	
	/// <summary>
	/// Same snap-then-tween, but it ping-pongs between start and end with no completion callback.
	/// </summary>
	public static bool UILoop(GameObject obj,Vector3 start,Vector3 end,float time = 0.25f,float delay = 0)
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.transform.localPosition = start;
		
		iTween.Init(obj);
		iTween.MoveTo(obj,iTween.Hash("position",end,"time",time,"delay",delay,"islocal",true,"looptype","pingpong","easetype",iTween.EaseType.easeOutQuad));	
		
		return true;
	}
	
	/// <summary>
	/// Passes the same Default and Open pair as UIOpen; the overload below plays the move reversed.
	/// </summary>
	public static bool UIClose(GameObject obj,UIPosition pos,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnClosed")
	{
		return UIClose(obj,pos.Default,pos.Open,target,compFlag,time,delay,method);
	}
	
	/// <summary>
	/// Snaps to end and tweens back to start, mirroring UIOpen.
	/// </summary>
	public static bool UIClose(GameObject obj,Vector3 start,Vector3 end,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnClosed")
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.transform.localPosition = end;
		
		if(compFlag == true && target != null)
		{
			iTween.Init(obj);
			iTween.MoveTo(obj,iTween.Hash("position",start,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad,"oncompletetarget",target,"oncomplete",method));	
		}
		else
		{
			iTween.Init(obj);
			iTween.MoveTo(obj,iTween.Hash("position",start,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		}
		return true;
	}
	
	/// <summary>
	/// Tweens from the current scale to pos.Open and always passes target and method as the
	/// completion callback; compFlag is not read.
	/// </summary>
	public static void UIOpenScale2(GameObject obj,UIPosition pos,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnOpened")
	{
		iTween.Init(obj);
		iTween.ScaleTo(obj,iTween.Hash("scale",pos.Open,"time",time,"delay",delay,"easetype",iTween.EaseType.easeOutQuad,"oncompletetarget",target,"oncomplete",method));	
	}
		                                   
	/// <summary>
	/// Resets the scale to pos.Default, then scales to pos.Open; the callback rules match UIOpen.
	/// </summary>
	public static bool UIOpenScale(GameObject obj,UIPosition pos,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnOpened")
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.transform.localScale = pos.Default;
		
		if(compFlag == true && target != null)
		{
			iTween.Init(obj);
			iTween.ScaleTo(obj,iTween.Hash("scale",pos.Open,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad,"oncompletetarget",target,"oncomplete",method));	
		}
		else
		{
			iTween.Init(obj);
			iTween.ScaleTo(obj,iTween.Hash("scale",pos.Open,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		}
		return true;
	}

	/// <summary>
	/// Mirror of UIOpenScale: starts at pos.Open and scales down to pos.Default.
	/// </summary>
	public static bool UICloseScale(GameObject obj,UIPosition pos,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnClosed")
	{
		if(obj == null)
		{
			return false;
		}
		
		obj.transform.localScale = pos.Open;
		
		if(compFlag == true && target != null)
		{
			iTween.Init(obj);
			iTween.ScaleTo(obj,iTween.Hash("scale",pos.Default,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad,"oncompletetarget",target,"oncomplete",method));	
		}
		else
		{
			iTween.Init(obj);
			iTween.ScaleTo(obj,iTween.Hash("scale",pos.Default,"time",time,"delay",delay,"islocal",true,"easetype",iTween.EaseType.easeOutQuad));
		}
		return true;
	}
	
	/// <summary>
	/// Ping-pongs the scale between its current value and pos.Open; the scale is not reset first.
	/// </summary>
	public static bool UILoopScale(GameObject obj,UIPosition pos,float time = 0.25f,float delay = 0)
	{
		if(obj == null)
		{
			return false;
		}
		
		iTween.Init(obj);
		iTween.ScaleTo(obj,iTween.Hash("scale",pos.Open,"time",time,"delay",delay,"islocal",true,"looptype","pingpong","easetype",iTween.EaseType.easeOutQuad));	
		
		return true;
	}
	
	/// <summary>
	/// Tweens the material's _Color property from its current value to end; no start colour is set.
	/// </summary>
	public static bool UIOpenColor(GameObject obj,Color end,GameObject target,bool compFlag,float time = 0.25f,float delay = 0,string method = "OnOpened")
	{
		if(obj == null)
		{
			return false;
		}
		
		if(compFlag == true && target != null)
		{
			iTween.Init(obj);
			iTween.ColorTo(obj,iTween.Hash("color",end,"time",time,"delay",delay,"namedcolorvalue",iTween.NamedValueColor._Color,"oncompletetarget",target,"oncomplete",method));	
		}
		else
		{
			iTween.Init(obj);
			iTween.ColorTo(obj,iTween.Hash("color",end,"time",time,"delay",delay,"namedcolorvalue",iTween.NamedValueColor._Color));
		}
		
		return true;
	}
}

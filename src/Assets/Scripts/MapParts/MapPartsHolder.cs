/*
 * Holds up to MAX_PARTS_NUM prefab slots, each with a local position and rotation. Initialize
 * instantiates every filled slot as a child of this object at its offset and keeps the clone in
 * the slot.
 */
using UnityEngine;

/// <summary>
/// マップ内の構造物（マップの障害物やステージで重要は位置のオブジェクト等）
/// </summary>
[ExecuteInEditMode]
public class MapPartsHolder : MonoBehaviour
{
	[System.Serializable]
	public class Parts
	{
		public GameObject prefab = null;
		private GameObject clone = null;
		public Vector3 position = Vector3.zero;
		public Vector3 angle = Vector3.zero;

		public GameObject CloneObject { set{ clone = value; } get{ return clone; } }
	}
	public const int MAX_PARTS_NUM = 20;
	
	private Transform cache_transform;
	public Parts[] parts_array = new Parts[MAX_PARTS_NUM];
	
	//===========================================================================
	// 初期化処理
	//===========================================================================
	public void Initialize()
	{
		// Must be cached before CreateObject, which parents clones to it.
		cache_transform = transform;

		for(int i=0 ; i<MAX_PARTS_NUM; i++)
		{
			CreateObject(i);
		}

	}

	public void CreateObject(int index, bool isEditor = false)
	{
		// Indices beyond the array are ignored.
		if(parts_array.Length <= index){ return; }

		// Slots with no prefab are skipped.
		if(parts_array[index].prefab != null)
		{
			GameObject go = GameObject.Instantiate(parts_array[index].prefab)as GameObject;
			if(go != null)
			{
				parts_array[index].CloneObject = go;
				Transform tr = go.transform;
				// With isEditor true the clone is left unparented, so the position and angles
				// apply in world space.
				if(!isEditor)
				{
					tr.parent = cache_transform;
				}
				tr.localPosition = parts_array[index].position;
				tr.localEulerAngles = parts_array[index].angle;
			}
		}
	}


	void OnDestroy()
	{
	}
	
	//===========================================================================
	// 表示
	//===========================================================================
	void OnRenderObject()
	{
	}
}

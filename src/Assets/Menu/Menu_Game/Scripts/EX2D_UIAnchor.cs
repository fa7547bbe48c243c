using System;
using UnityEngine;

/// <summary>
/// 座標情報クラス
/// </summary>
[Serializable]
public class UIPosition {
	/// <summary>
	/// Serializable so both positions can be set in the inspector.
	/// </summary>
	[SerializeField] public Vector3 Default;		// デフォルトでの座標
	[SerializeField] public Vector3 Open;			// UI表示時での座標
}

/*
 * Ground block that slides itself left at a fixed speed each frame, but only while the map
 * controller has a scroll request and the battle has a player. It also holds at most one enemy and
 * one background object, and destroys each on request.
 */
using UnityEngine;

/// <summary>
/// 地面ブロッククラス
/// </summary>
public class MapBlock : MonoBehaviour
{
    public static Vector3 RestartPos = new Vector3(20.0f, 0.0f, 0.0f);
	private const int MAX_OBJECT_NUM = 10;

    private Transform cache_trans;
	private Enemy child_enemy;
	private GameObject back_ground;
	
	private float scroll_speed = 10f;

	public Transform GetTransform(){ return cache_trans; }
	public Enemy GetEnemy(){ return child_enemy; }
	public void SetChildEnemy(Enemy enemy){ child_enemy = enemy; }
	public bool hasEnemy(){ return (child_enemy != null); }
	
	public void DestroyEnemy()
	{
		if(child_enemy != null)
		{
			Destroy(child_enemy.gameObject);
			child_enemy = null;
		}
	}

	public void SetBackGround(GameObject obj)
	{
		if(obj != null)
		{
			obj.transform.parent = cache_trans;
			// Puts the background slightly below and 5 units behind the block in its local space,
			// so it scrolls along with the block.
			obj.transform.localPosition = new Vector3(0,-0.01f, 5.0f);
			back_ground = obj;
		}
	}

	public void DestroyBackGround()
	{
		if(back_ground != null)
		{
			Destroy(back_ground);
			back_ground = null;
		}
	}

	void Awake()
	{
		// The transform is cached in Awake so the controller can position the block right after it
		// is instantiated.
		cache_trans = transform;
	}

	//===========================================================================
	// 初期化
	//===========================================================================
	void Start()
	{
	}
	
	//===========================================================================
	// 更新
	//===========================================================================
	void Update()
	{
		BattleController battle_controller = EL_Singleton<BattleController>.GetInstance();
		MapController map_controller = EL_Singleton<MapController>.GetInstance();
		// Without a map controller or a scroll request the block stays still.
		if((map_controller == null) || !map_controller.IsRequestScroll()){ return; }
		Player player = battle_controller.GetPlayer();
		if(player == null){ return; }

		// At 10 units per second a block covers one BLOCK_WIDTH of 5 in half a second; the
		// controller recycles it once it passes the left limit.
		cache_trans.position -= new Vector3(scroll_speed*Time.deltaTime, 0.0f,0.0f);
	}
}

/*
 * Builds and scrolls the stage's ground as a left-to-right linked list of blocks. loadMap reads
 * numbered stage data from Resources and preloads background prefabs, and InitializeStage then
 * lays out MAP_BLOCK_MAX_NUM blocks with enemies. Update moves the leftmost block to the right end
 * once it leaves the screen and refills it from the next data entry. scroll_map_count is shared by
 * all of these steps: each created or recycled block increments it, and it serves as the cursor
 * into the data, offset by start_no - START_MARGIN. Initialize must find the layer folders before
 * any block is created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//
// 本当はstaticのほうがラクなんだけどインスペクタでアサインできないので
//
public class MapController : EL_Singleton<MapController>
{
	public const int MAP_BLOCK_MAX_NUM = 5;
	public const float MAP_LEFT_LIMIT_X = -10f;
	/// <summary>
	/// Number of lead-in blocks laid before start_no; InitializeStage gives them no enemy, and data
	/// indices subtract it so that the first block reads entry start_no - 2.
	/// </summary>
	private const int START_MARGIN = 2;

	/// <summary>
	/// loadMap requires this many further data entries after the clear count is reached.
	/// </summary>
	private const int GOAL_MARGIN = 3;
	private const int ROAD_TYPE_MAX_NUM = 10;

	public const float BLOCK_WIDTH = 5f;
	private const float BLOCK_ERASE_LIMIT_RATE = 3f;

	public enum MapLayer
	{
		Front,
		Middle,
		BackGround,

		MAX_NUM
	}

	public GameObject[] map_prefabs = new GameObject[ROAD_TYPE_MAX_NUM];
	private Transform[] map_folder = new Transform[(int)MapLayer.MAX_NUM];

	private GameObject sky_dome;
	
	/// <summary>
	/// Read by every MapBlock each frame to decide whether to move.
	/// </summary>
	private bool isRequestScroll;
	/// <summary>
	/// Counts every created or recycled block and drives the data index for backgrounds and
	/// enemies.
	/// </summary>
	private int scroll_map_count;

	[System.Serializable]
	public class MapInfo
	{
		public int max_count;
		public MapData data = null;
		/// <summary>
		/// Maps background_no to its loaded prefab; loadMap fills it and CreateBackGround reads it.
		/// </summary>
		public Dictionary<int, GameObject> middle_prefab = new Dictionary<int, GameObject>();
	}
	[SerializeField]
	private MapInfo map_info;
	/// <summary>
	/// Counts placed enemies whose kind is not NONE; placement continues while this has not passed
	/// clear_enemy_num.
	/// </summary>
	private int created_enemy_num;
	private LinkedList<MapBlock> map_chip_list = new LinkedList<MapBlock>();

	#region Scroll


	public void RequestScroll(bool flag){ isRequestScroll = flag;			}
	public bool IsRequestScroll()		{ return isRequestScroll;			}
	public int GetScrollMapCount()		{ return scroll_map_count;			}
	public void AddScrollCount()		{ scroll_map_count++;				}
	public void ResetScrollCount()		{ scroll_map_count = 0;				}
	public int GetStageClearDefeatEnemyNum() 
	{ 
		// Returns -1 when no stage is loaded, since loadMap sets map_info to null when loading
		// fails.
		if(map_info == null){ return -1; }
		if(map_info.data == null){ return -1; }
		return map_info.data.clear_enemy_num; 
	}
    public int GetBGMNo()
    {
        if (map_info == null) { return -1; }
        if (map_info.data == null) { return -1; }
        return map_info.data.bgm_no;
    }
	#endregion Scroll

	//===========================================================================
	// 初期化処理
	//===========================================================================
    protected override void Initialize()
    {
		// Expects children named Front, Middle and BackGround; blocks are parented under Front.
		map_folder[(int)MapLayer.Front] = transform.FindChild("Front");
		map_folder[(int)MapLayer.Middle] = transform.FindChild("Middle");
		map_folder[(int)MapLayer.BackGround] = transform.FindChild("BackGround");
	}

	//===========================================================================
	// ステージ初期化
	//===========================================================================
    public bool InitializeStage(int map_no)
    {
		// Both counters are reset before loading so that the first block reads entry start_no -
		// START_MARGIN.
		created_enemy_num = 0;
		ResetScrollCount();
		if(!loadMap(map_no))
		{
			return false;
		}

		// With 5 blocks and a margin of 2, blocks 0 and 1 stay empty, and blocks 2, 3 and 4 take
		// enemies from entries start_no, start_no+1 and start_no+2.
		for(int i=0 ; i<MAP_BLOCK_MAX_NUM ; i++)
		{
			MapBlock map = CreateMapBlock();

			if(i>=START_MARGIN)
			{
				int num = map_info.data.start_no+i-START_MARGIN;
				// Because the test is <=, placement continues until one enemy beyond
				// clear_enemy_num has been counted; with clear_enemy_num 3, up to four are placed.
				if((created_enemy_num <= map_info.data.clear_enemy_num) && (map != null))
				{
					MapData.BlockData data = map_info.data.data[num];
					Enemy enemy = EL_Singleton<BattleController>.GetInstance().CreateEnemy(data.enemy_no, data.enemy_lv);
					map.SetChildEnemy(enemy);
					if(data.enemy_no != Enemy.KIND.NONE)
					{
						// Only the first counted enemy of the stage is switched to WAIT here.
						if(created_enemy_num ==0)
						{
							enemy.ChangeState(Enemy.STATE.WAIT);
						}
						enemy.BossAlert = data.boss_alert;
						created_enemy_num++;
					}
				}
			}
		}

		// For example, sky_no 3 loads "Prefabs/Sky/sky_03".
		GameObject sky_prefab = Resources.Load("Prefabs/Sky/sky_"+map_info.data.sky_no.ToString("D2")) as GameObject;
		sky_dome = GameObject.Instantiate(sky_prefab)as GameObject;

		return true;
	}

	//===========================================================================
	// 地面ブロック作成
	//===========================================================================
	public MapBlock CreateMapBlock()
	{	
		if(map_info == null){ return null; }
		// road_no must be a valid index into the inspector-assigned map_prefabs array.
		GameObject new_map = GameObject.Instantiate(map_prefabs[map_info.data.road_no])as GameObject;
		if(new_map == null){ return null; }
		MapBlock new_block = new_map.GetComponent<MapBlock>();
		if(new_block == null)
		{
			new_block = new_map.AddComponent(typeof(MapBlock))as MapBlock;
		}

		if(new_block != null)
		{
			// 前ブロックの位置の隣に移動
			LinkedListNode<MapBlock> add_node = map_chip_list.AddLast(new_block);
			// The first block goes to MAP_LEFT_LIMIT_X and each later one one width to the right
			// of its predecessor, giving -10, -5, 0, 5, 10. The position is set while the block
			// has no parent, so local equals world, and the parent assignment below keeps that
			// world position.
			if((add_node.Previous == null))
			{	// はじめの１つはマップ外に作成(ちゃんと画面左の位置を設定しているのでスクロールの瞬間は出現位置は関係ない)
				new_block.transform.localPosition = new Vector3(MAP_LEFT_LIMIT_X, 0.0f, 0.0f);
			}
			else
			{
				new_block.transform.localPosition = add_node.Previous.Value.transform.position + new Vector3(BLOCK_WIDTH, 0.0f, 0.0f);
			}
			new_block.transform.parent = map_folder[(int)MapLayer.Front];

			GameObject bag_ground = CreateBackGround();
			new_block.SetBackGround(bag_ground);
		}
		// Incremented only after CreateBackGround, so the background reads the index for this
		// block.
		AddScrollCount();

		return new_block;
	}

	//===========================================================================
	// 中景BGを順番に取得
	//===========================================================================
	public GameObject CreateBackGround()
	{
		// For example, with start_no 10 and a count of 0 the index is 8. An index past the data or
		// an unloaded background_no returns null, and SetBackGround then leaves the block bare.
		int index = scroll_map_count + map_info.data.start_no - START_MARGIN;
		if(map_info.data.data.Count <= index){ return null; }

		MapData.BlockData data = map_info.data.data[index];

		if(!map_info.middle_prefab.ContainsKey(data.background_no)){ return null; }
		GameObject new_map = GameObject.Instantiate(map_info.middle_prefab[data.background_no])as GameObject;

		if(new_map != null)
		{
			MapPartsHolder map_holder = new_map.GetComponent<MapPartsHolder>();
			if(map_holder != null)
			{
				// Instantiates the background's own structure parts under it.
				map_holder.Initialize();
			}
		}
		return new_map;
	}
	public void SetEnemy(GameObject enemy)
	{
		// Attaches the enemy to the newest, rightmost block; does nothing while the list is empty.
		if(map_chip_list.Last == null){ return; }
		enemy.transform.parent = map_chip_list.Last.Value.GetTransform();
		map_chip_list.Last.Value.SetChildEnemy(enemy.GetComponent<Enemy>());
	}
	//===========================================================================
	// スクロールに依存する処理
	//===========================================================================
	void Update()
	{
		LinkedListNode<MapBlock> node = map_chip_list.First;

		// Recycles the front block once it is past -15 (the left limit minus one width), that is,
		// fully off the left edge.
		if(node.Value.GetTransform().localPosition.x < MAP_LEFT_LIMIT_X-BLOCK_WIDTH)
		{
			map_chip_list.RemoveFirst();
			LinkedListNode<MapBlock> new_node = map_chip_list.AddLast(node.Value);
			// Moves the block to the tail one width right of the new predecessor, so the chain
			// stays contiguous without creating new objects.
			new_node.Value.GetTransform().localPosition = new_node.Previous.Value.transform.position + new Vector3(BLOCK_WIDTH, 0.0f, 0.0f);

			// 敵削除
			new_node.Value.DestroyEnemy();
			// Clears the previous enemy and background before this block is reused for the next
			// data entry.
			new_node.Value.DestroyBackGround();

			// 背景生成
			GameObject bg = CreateBackGround();
			new_node.Value.SetBackGround(bg);

			// Same index that CreateBackGround just used, because the count is incremented only at
			// the end.
			int num = scroll_map_count + map_info.data.start_no-START_MARGIN;
			if(created_enemy_num <= map_info.data.clear_enemy_num)
			{
				MapData.BlockData data = map_info.data.data[num];
                Enemy enemy = EL_Singleton<BattleController>.GetInstance().CreateEnemy(data.enemy_no, data.enemy_lv);
				new_node.Value.SetChildEnemy(enemy);
				if(data.enemy_no != Enemy.KIND.NONE)
				{
					created_enemy_num++;
				}

				if(enemy != null)
				{
					enemy.BossAlert = data.boss_alert;
				}
			}
			// Advances the data cursor for the next recycled block.
			AddScrollCount();
		}
	}

	//===========================================================================
	// 現在進行方向で最も近い敵
	//===========================================================================
    public Enemy GetNextEnemy()
    {
        // The list runs from left to right, so this returns the leftmost enemy that is not dead,
        // or null.
        foreach(MapBlock block in map_chip_list)
		{
			if(!block.hasEnemy()){ continue; }
			Enemy enemy = block.GetEnemy();
			if(enemy.GetCurrentState() == Enemy.STATE.DEAD){ continue; }
			return enemy;
		}
		
		return null;
	}

	//===========================================================================
	// カメラの中に敵が居るかどうか
	//===========================================================================
	public bool isExistEnemyInCamera()
	{
		foreach(MapBlock block in map_chip_list)
		{
			if(!block.hasEnemy()){ continue; }
			Enemy enemy = block.GetEnemy();
			if(enemy.GetCurrentState() == Enemy.STATE.DEAD){ continue; }
			float x = enemy.GetTransform().position.x;
			// Counts only enemies whose world x lies in the window from 0 to 1.5.
			if((0 <= x) && (x <= 1.5f))
			{
				return true;
			}
		}
		
		return false;
	}

	//===========================================================================
	// 読み込み用の関数
	//===========================================================================
	public bool loadMap(int map_no)
	{
		// The sky from the previous stage is destroyed here; InitializeStage creates the new one.
		if(sky_dome != null)
		{
			Destroy(sky_dome);
			sky_dome = null;
		}

		map_info = new MapInfo();
		// For example, map_no 7 loads "MapData/MapData_0007"; if it is missing, map_info becomes
		// null and the existing blocks stay.
		map_info.data = Resources.Load("MapData/MapData_"+map_no.ToString("D4")) as MapData;

		if(map_info.data == null)
		{
			map_info = null;
			return false;
		}
		map_info.max_count = map_info.data.data.Count;

		// 前のステージの背景を破棄
		foreach(MapBlock block in map_chip_list)
		{
			block.DestroyEnemy();
			block.DestroyBackGround();
			Destroy(block.gameObject);
		}

		map_info.middle_prefab.Clear();
		map_chip_list.Clear();
		
		// 見えるエリア分の中間をロードする
		int create_block_num = 0;
		int clear_num = 0;
		int index = map_info.data.start_no - START_MARGIN;
		while(create_block_num < GOAL_MARGIN)
		{
			if(map_info.data.data.Count <=  index)
			{
				return false;
			}
			MapData.BlockData data = map_info.data.data[index];
			if(!map_info.middle_prefab.ContainsKey(data.background_no))
			{
				GameObject go = Resources.Load("Prefabs/BG/Block/BackGround_"+data.background_no.ToString("D3"), typeof(GameObject))as GameObject;
				map_info.middle_prefab.Add(data.background_no, go);
			}

			// 交戦エリア数分の敵をロードする

			if(map_info.data.clear_enemy_num <= clear_num)	// 討伐数分討伐したら,それ以上生成しない
			{
				create_block_num++;
			}
			else if((index >= map_info.data.start_no) && ( data.enemy_no != Enemy.KIND.NONE))	// 敵が一体もいない場合はカウントしない
			{
				clear_num++;
			}
			index++;
		}
		
		return true;
	}	
	
	//===========================================================================
	// 地面の移動
	//===========================================================================
	public void ScrollGround(float move_Val, GameObject target = null, string event_handler="")
	{
		// One table is shared by every MoveAdd call; the oncomplete keys are added only when the
		// loop reaches the last block, its final pass, so only that call is made with them
		// present.
		Hashtable mov_args = new Hashtable();
		mov_args.Add("x", move_Val);
		mov_args.Add("islocal", true);
		mov_args.Add("time", 0.5f);
		
		foreach(MapBlock block in map_chip_list)
		{
			// 最も先頭のブロックに対してのみイベントハンドラ登録
			if((map_chip_list.Last.Value == block) && ( target != null))
			{
				mov_args.Add("oncompletetarget", target);
				mov_args.Add("oncomplete", event_handler);
			}
			iTween.MoveAdd(block.gameObject, mov_args);
		}
	}
	
	//===========================================================================
	// ポーズ
	//===========================================================================
	public void SetPause(bool pause)
	{
		foreach(MapBlock block in map_chip_list)
		{
			if(block == null){ continue; }
			
			// Pausing freezes both the block's scrolling and its enemy's updates.
			block.gameObject.SetUpdateEnable(!pause);
			if(!block.hasEnemy()){continue;}
			Enemy enemy = block.GetEnemy();
			if(enemy == null){ continue; }
			enemy.gameObject.SetUpdateEnable(!pause);
		}
	}
}

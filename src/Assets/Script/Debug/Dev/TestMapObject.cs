/*
 * Builds an editor preview of map data: one background per block placed 5 units apart on x, a road
 * per block, an enemy per block obtained from a BattleController in the scene, and one sky. The
 * children list mirrors data.data index by index, and each update compares the stored state with
 * the data so only changed blocks are rebuilt. init must fill background_prefabs before
 * UpdateMapObject runs, and UpdateMapObject must create children before SetAndUpdateRoad and
 * UpdateEnemy do anything for a block. Enemies are parented under roads, so roads must exist
 * before enemies. DestroyAll tears everything down except the BattleController clone.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 各背景オブジェクトの生成、更新、削除を行う
/// </summary>

[ExecuteInEditMode]
public class TestMapObject : MonoBehaviour {
	
	// 配置情報
	public MapData data;
	
	// マップを構成するオブジェクト
	private List<InnerMapObject> children = new List<InnerMapObject>();
	
	// 空
	private GameObject sky_instance = null;
	
	/// <summary>
	/// 背景のプレハブ(辞書)
	/// キーは背景No
	/// </summary>
	private Dictionary<int, GameObject> background_prefabs = new Dictionary<int, GameObject>();
	
	public void SetAndUpdateRoad( int road_no ) {
		// "D2" pads the number to two digits, so road 3 loads Prefabs/road/road_03; if the prefab
		// is absent, every block is left untouched.
		GameObject road_prefab = (GameObject)Resources.Load("Prefabs/road/road_"+road_no.ToString("D2"), typeof(GameObject));
		if( road_prefab==null ) return;
		
		// Block毎の道路の生成
		for( int i=0; i<children.Count; i++ ) {
			// current_road starts at -1, so the first call builds a road for every block and later
			// calls rebuild only blocks whose road number differs.
			InnerMapObject child = children[i];
			// 同じ道路のものは生成しない
			if( child.current_road==road_no ) continue;
			
			// 道路があれば消す
			if( child.road_instance!=null ) DestroyImmediate( child.road_instance );
			
			child.current_road = road_no;
			
			// 道路を生成
			child.road_instance = (GameObject)Instantiate( road_prefab );
			// Road i sits at x = 5*i, the same x as background i; block 4 is at x 20.
			child.road_instance.transform.position = new Vector3(5*i,0,0);
			child.road_instance.transform.parent = this.gameObject.transform;
		}
	}
	
	/// <summary>
	/// 敵の出現を行う
	/// </summary>
	/// <param name='block_data'>ブロック情報</param>
	/// <param name='i'>ブロック番号</param>
	private void CreateEnemy( MapData.BlockData block_data, int i ) {
		// いたら消す
		if( children[i].enemy_object!=null ) {
			DestroyImmediate(children[i].enemy_object);
			children[i].enemy_object = null;
		}
		
		// Looks for a scene object named BattleController first, then the clone path used under
		// the map editor; without either, no enemy is made and the slot stays empty.
		GameObject battle_controller_obj = GameObject.Find("BattleController");
		
		if( battle_controller_obj==null ) {
			battle_controller_obj = GameObject.Find ("MapEditor(Clone)/BattleController(Clone)");
			if( battle_controller_obj==null ) {
				return ;
			}
		}
		
		BattleController battle_controller = battle_controller_obj.GetComponent<BattleController>();
		
		if( battle_controller==null ) {
			return ;
		}
		
		// いたら出しておく
		children[i].enemy_no = block_data.enemy_no;
		Enemy enemy = battle_controller.CreateEnemy(children[i].enemy_no,1);
		// 生成出来たかどうか
		if( enemy!=null ) {
			if( children[i].enemy_object!=null ) {
				DestroyImmediate( children[i].enemy_object);
			}
			
			// Parents the enemy to this block's road at the road's origin, so the road for block i
			// must already exist.
			enemy.transform.parent = children[i].road_instance.transform;
			enemy.transform.localPosition = Vector3.zero;
			children[i].enemy_object = enemy.gameObject;
		}
	}
	
	/// <summary>
	/// マップオブジェクトの更新
	/// </summary>
	public void UpdateMapObject() {
		if( this.data==null ) return;
		
		// data.dataの数だけ、方形を生成しておく
		for( int i=0; i<this.data.data.Count; i++ ) {
			MapData.BlockData block_data = this.data.data[i];
			
			// もし、指定した番号のものがなかったら
			if( children.Count<=i ) {
				// 生成するものがあるのか
				if( this.background_prefabs.ContainsKey(block_data.background_no) ) {
					
					// 生成する
					GameObject obj = (GameObject)Instantiate (this.background_prefabs[block_data.background_no]);
					// Prefixes the clone's name with the zero-padded block index, so block 7
					// becomes "007_" plus the prefab name.
					obj.name = i.ToString("D3") + "_" + obj.name;
					
					// 番号と同じ位置に、置く
					obj.transform.position = new Vector3(5*i,0,5);
					obj.transform.parent = this.gameObject.transform;
					
					// これはラッパークラスのようなものなので、生成したオブジェクトの数も考慮してループさせるようにしておく
					MapPartsHolder holder = obj.GetComponent<MapPartsHolder>();
					if( holder!=null ) {
						holder.Initialize ();
					}
					
					// Appending keeps children[i] aligned with data.data[i], which every later
					// index-based lookup relies on.
					children.Add( new InnerMapObject(obj, block_data) );
				} else {
					// 背景が無くても枠は取っておき、後のブロックの番号をずらさない
					children.Add( new InnerMapObject(null, block_data) );
				}
			} else {
				// 一致しないデータを持っていたら、再生成を行う
				if( !children[i].MapEquals(block_data) ) {
					// If the background number changed but no prefab exists for the new one, the
					// old child is kept as it is.
					if( this.background_prefabs.ContainsKey(block_data.background_no) ) {
						
						// 消す
						children[i].Destroy();
						// Listからも消す
						children.Remove( children[i] );
						
						// 生成する
						GameObject obj = (GameObject)Instantiate (this.background_prefabs[block_data.background_no]);
						obj.name = i.ToString("D3") + "_" + obj.name;
						
						// 番号と同じ位置に、置く
						obj.transform.position = new Vector3(5*i,0,5);
						obj.transform.parent = this.gameObject.transform;
						
						// これはラッパークラスのようなものなので、生成したオブジェクトの数も考慮してループさせるようにしておく
						MapPartsHolder holder = obj.GetComponent<MapPartsHolder>();
						if( holder!=null ) {
							holder.Initialize();
						}
						
						// Remove followed by Insert at i puts the replacement back at the same
						// index, keeping later blocks aligned.
						children.Insert( i, new InnerMapObject(obj,block_data) );
						
					}
				}
			}
		}
		
		// データより多い分を削除
		if( data.data.Count<children.Count ) {
			// Walks from the end so that removing an item does not shift the indices still to be
			// visited.
			for( int i=children.Count-1; i>=data.data.Count; i-- ) {
				children[i].Destroy();
				children.Remove( children[i] );
			}
		}
		
		if( sky_instance != null ) {
			DestroyImmediate(sky_instance);
		}
		
		//空を生成
		GameObject sky_prefab = (GameObject)Resources.Load("Prefabs/Sky/sky_"+data.sky_no.ToString("D2"));
		// The sky is destroyed and reloaded on every call; "D2" makes sky 1 load
		// Prefabs/Sky/sky_01.
		sky_instance = (GameObject)Instantiate(sky_prefab);
		
	}
	
	/// <summary>
	/// 敵の生成情報の更新
	/// </summary>
	public void UpdateEnemy() {
		if( this.data==null ) return;
		
		// data.dataの数だけ、方形を生成しておく
		for( int i=0; i<this.data.data.Count; i++ ) {
			MapData.BlockData block_data = this.data.data[i];
			
			// もし、指定した番号のものがなかったら
			if( children.Count<=i ) {
                // まだ地面を生成していないので飛ばす
                continue;
			}
            
            // もし違ったら
			if( !children[i].EnemyEquals(block_data) ) {
				// CreateEnemy runs on any mismatch, including a change to NONE, and the check
				// below then removes whatever it made.
				CreateEnemy( block_data, i );
			}
			
			// もし0だったら消す
			if( block_data.enemy_no == Enemy.KIND.NONE ) {
				if ( children[i].enemy_object!=null ) {
					// いたら消す
					DestroyImmediate(children[i].enemy_object);
					children[i].enemy_no = Enemy.KIND.NONE;
				}
			}
		}
    }
	
	/// <summary>
	/// 背景のプレハブを探して、Dictionaryに格納する
	/// </summary>
	public void init() {
		// 1000番まで調査
		for( int i=0; i<1000; i++ ) {
			// Probes Background_000 through Background_999 and skips gaps in the numbering.
			GameObject prefab = (GameObject)Resources.Load("Prefabs/BG/Block/Background_" + i.ToString("D3"), typeof(GameObject));
			
			// 調査結果、無かったら、Dictionaryに格納しない
			if( prefab==null ) continue;
			
			// ある場合、もしすでに持っていたら、消して置いておく
			if( background_prefabs.ContainsKey(i) ) {
				// Removing before Add lets init run more than once without Add throwing on a
				// duplicate key.
				background_prefabs.Remove(i);
			}
			
			background_prefabs.Add(i, prefab);
		}
	}
	
	/// <summary>
	///  全てを破壊する
	/// </summary>
	public void DestroyAll() {
		// 保持しているオブジェクトを先に削除しておく
		foreach( InnerMapObject child in children ) {
			child.Destroy ();
		}
		
		children.Clear();
		
		if( sky_instance!=null ) {
			DestroyImmediate(sky_instance);
		}
		
		// 子オブジェクトの削除
		for( int i=transform.childCount-1; i>=0; i-- ) {
			// Iterating from the last child down keeps indices valid while DestroyImmediate
			// detaches children.
			Transform t = transform.GetChild(i);
			// BattleController以外を削除する
			if(t.gameObject.name!="BattleController(Clone)"){
				//削除
				DestroyImmediate(t.gameObject);
			}
		}
	}

	/// <summary>
	/// この差分管理を行うクラス
	/// </summary>
	private class InnerMapObject {
		// 道路情報
		public GameObject road_instance = null;
		// 臨時
		public int current_road = -1;
		// 背景オブジェクト
		public GameObject object_instance = null;
		// ブロック情報
		public MapData.BlockData block_Data = new MapData.BlockData(); 
		
		// Enemy
		public Enemy.KIND enemy_no = Enemy.KIND.NONE;
		public GameObject enemy_object = null;
		
		/// <summary>
		/// 初期化を行う
		/// </summary>
		/// <param name="obj">背景オブジェクト</param>
		/// <param name="data">ブロック情報</param>
		public InnerMapObject(GameObject obj, MapData.BlockData data) {
			// Only background_no is copied into block_Data; its enemy_no keeps whatever a new
			// BlockData holds.
			object_instance = obj;
			block_Data.background_no = data.background_no;
		}
		
		/// <summary>
		/// 削除処理
		/// </summary>
		public void Destroy() {
			//敵を消しておく
			if(enemy_object!=null)
			{
				// Clears the enemy reference and number as well as destroying the object, so the
				// slot reads as empty afterwards.
				DestroyImmediate(enemy_object);
				enemy_object = null;
				enemy_no = Enemy.KIND.NONE;
			}
			
			DestroyImmediate(road_instance);
			road_instance = null;
			DestroyImmediate(object_instance);
			object_instance = null;	
		}
		
		/// <summary>
		/// 渡された情報に対して差分がないかチェックを行う
		/// </summary>
		/// <param name="map_data">調査するマップ情報</param>
		/// <returns>データが一緒ならtrue</returns>
		public bool MapEquals(MapData.BlockData map_data) {
			if( map_data==null ) return false;
			// Blocks count as equal when their background numbers match; other fields are ignored.
			return ( this.block_Data.background_no ==map_data.background_no );
		}
		
		/// <summary>
		/// 渡された情報に対して差分がないかチェックを行う
		/// </summary>
		/// <param name="map_data">調査するマップ情報</param>
		/// <returns>データが一緒ならtrue</returns>
		public bool EnemyEquals(MapData.BlockData map_data) {
			if( map_data==null ) return false;
			
			// Compares against block_Data.enemy_no, which this class sets only through the
			// constructor's new BlockData, not in CreateEnemy or UpdateEnemy.
			return ( this.block_Data.enemy_no ==map_data.enemy_no );
		}
	}
}

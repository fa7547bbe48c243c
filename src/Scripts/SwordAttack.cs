using UnityEngine;

public class SwordAttack : MonoBehaviour {
	[SerializeField]
	private GameObject attack_effect_prefab;
	
	[SerializeField]
	private string attack_locator_name;
	
	[SerializeField]
	private GameObject hit_effect_prefab;
	
	void Start () {
		if (attack_effect_prefab != null) {
			Transform effect_transform = transform;
			// Searches only direct children for the first one named attack_locator_name; if none
			// matches, the effect spawns at this object's own position.
			foreach (Transform child in this.transform) {
				if (child.name == attack_locator_name) {
					effect_transform = child;
					break;
				}
			}
			Instantiate(attack_effect_prefab, effect_transform.position, Quaternion.identity);
		}
		
		if (hit_effect_prefab != null) {
			Vector3 player_pos = BattleController.GetInstance().GetPlayer().GetTransform().position;
			// Places the hit effect 1.3 units above the player's position.
			Instantiate(hit_effect_prefab, player_pos + new Vector3(0f, 1.3f, 0f), Quaternion.identity);
		}
		
		// Removes this object once the effects are spawned, so each instance acts once.
		Destroy(gameObject);
	}
}

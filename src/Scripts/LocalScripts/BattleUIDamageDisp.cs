/*
 * Shows a damage number that floats at a set velocity and then removes itself one second after it
 * appears.
 */
using UnityEngine;

public class BattleUIDamageDisp : MonoBehaviour {
	
    Vector3 verocity = Vector3.zero;
    exSpriteFont font = null;
    int damage;
    float lifetime = 0;
    float lifetime_limit = 1;
    
    /// <summary>
    /// Call this before the object's first frame, because Start copies the value into the sprite
    /// font only once.
    /// </summary>
    public void SetDamage(int disp_damage)
    {
        damage = disp_damage;
    }

    public void SetVerocity(Vector3 v)
    {
        verocity = v;
    }

    void Start () 
	{
        font = this.gameObject.GetComponent<exSpriteFont>();
        if (font != null)
        {
            font.text = damage.ToString();
        }
	}
	
	void Update () 
	{
        lifetime += Time.deltaTime;
        this.transform.localPosition += verocity * Time.deltaTime;
        if (lifetime >= lifetime_limit)
        {
            Object.Destroy(this.gameObject);
        }
	}
}

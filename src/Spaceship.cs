/*
 * Base for aircraft. Start copies the sprite's size into spriteSize. OnExplode takes a pooled
 * explosion, places it under the bomb root at the ship's position and rotation, scales it by
 * explosionScale, and plays its AudioSource if it has one. OnEnable and OnDisable are empty hooks
 * for subclasses.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Spaceship : MonoBehaviour {

    //飞机爆炸特效
    public GameObject explosionPrefab;
    public float explosionScale = 1f;
    //提示字眼
    public string tips;
    //飞机尺寸
    public Vector2 spriteSize = new Vector2();

    protected virtual void Start()
    {
        var sprite = this.gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            this.spriteSize.x = sprite.size.x;
            this.spriteSize.y = sprite.size.y;
        }
        else
        {
            Debug.Log("Spaceship对象没有SpriteRenderer组件！！！");
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnExplode()
    {
        // With no explosion prefab assigned, the ship explodes with no effect.
        if(this.explosionPrefab == null)
            return;
        var go = GameObjectPool.current.GetObject(explosionPrefab);
        go.transform.SetParent(GameLogic.current.bombRoot);
        go.transform.position = this.transform.position;
        go.transform.rotation = this.transform.rotation;
        // The scale is uniform, e.g. 1.5 gives (1.5, 1.5, 1.5), and it replaces whatever scale the
        // pooled object kept from its last use.
        go.transform.localScale = new Vector3(explosionScale,explosionScale,explosionScale);
        go.SetActive(true);
        var audioSource = go.GetComponent<AudioSource>();
        if (audioSource != null)
            audioSource.Play();
    }
}

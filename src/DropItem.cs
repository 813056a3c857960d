using UnityEngine;

/// <summary>
/// 掉落物品: the player takes it on touch (Player.OnGetDropItem acts on the type); it then goes back
/// to the pool, or is destroyed if the pool did not make it.
/// </summary>
public class DropItem : MonoBehaviour
{
    public DropItemType dropItemType;

    void OnTriggerEnter2D(Collider2D c)
    {
        if (c.CompareTag(GameTagDef.player) && gameObject.activeSelf)
        {
            if (!GameObjectPool.current.PoolObject(gameObject))
            {
                Destroy(gameObject);
            }
        }
    }
}

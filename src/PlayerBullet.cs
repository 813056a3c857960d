using UnityEngine;

/// <summary>
/// 玩家的子弹: on touching an enemy (which takes the damage itself) it shows its hit effect, then
/// goes back to the pool, or is destroyed if the pool did not make it.
/// </summary>
public class PlayerBullet : Bullet
{
    public GameObject hitEffect;

    void OnTriggerEnter2D(Collider2D c)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (c.CompareTag(GameTagDef.enemy) || c.CompareTag(GameTagDef.enemy_static) || c.CompareTag(GameTagDef.brick))
        {
            OnHit(c, transform.position);
            if (!GameObjectPool.current.PoolObject(gameObject))
            {
                Destroy(gameObject);
            }
        }
    }

    protected virtual void OnHit(Collider2D target, Vector3 hitPos)
    {
        if (hitEffect == null)
        {
            return;
        }
        GameObject effect = GameObjectPool.current.GetObject(hitEffect);
        if (effect == null)
        {
            effect = Instantiate(hitEffect);
        }
        effect.transform.SetParent(GameLogic.current.bombRoot);
        effect.transform.position = hitPos;
        effect.SetActive(true);
    }
}

/*
 * Removes active objects that leave this trigger: pooled ones go back to the pool, others are
 * destroyed unless they carry an IgnoreDestroyArea marker.
 */
using UnityEngine;
using BaaBaaPlane;

/// <summary>
/// 销毁区域
/// </summary>
public class DestroyArea : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D c)
    {
        if(c.gameObject.activeSelf)
        {
            if (GameObjectPool.current.PoolObject(c.gameObject))
                return;

            if (c.gameObject.GetComponent<IgnoreDestroyArea>() != null)
                return;

            Destroy(c.gameObject);
        }
    }
}

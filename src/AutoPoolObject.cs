/*
 * Returns its game object to the shared pool lifeTime seconds after each enable; a disable first
 * cancels the pending return.
 */
using UnityEngine;

/// <summary>
/// 自动回收结点
/// </summary>
public class AutoPoolObject : MonoBehaviour {
    public float lifeTime = 2f;

    void OnEnable()
    {
        Invoke("Die", this.lifeTime);
    }

    void OnDisable()
    {
        CancelInvoke("Die");
    }

    void Die()
    {
        GameObjectPool.current.PoolObject(this.gameObject);
    }
}

/*
 * Runs for lifeTime seconds of summed frame time, and each frame until then hands active coins
 * under dropGoldRoot within radius from their straight movement to following the player.
 */
using UnityEngine;

/// <summary>
/// 磁铁: every frame draws the falling coins within radius to the player; it ends after lifeTime
/// seconds.
/// </summary>
public class MagnetEffect : MonoBehaviour
{
    public float lifeTime = 10;
    public float radius = 400;

    private float passTime;

    void Update()
    {
        passTime += Time.deltaTime;
        if (passTime >= lifeTime)
        {
            // The frame that reaches lifeTime destroys the magnet and pulls nothing more.
            Destroy(gameObject);
            return;
        }

        Transform goldRoot = GameLogic.current.dropGoldRoot;
        for (int i = 0; i < goldRoot.childCount; i++)
        {
            Transform gold = goldRoot.GetChild(i);
            if (!gold.gameObject.activeSelf || Vector3.Distance(gold.position, transform.position) > radius)
            {
                continue;
            }
            DropGold dropGold = gold.GetComponent<DropGold>();
            // A coin already following is skipped, so each is switched once.
            if (dropGold != null && !dropGold.followPlayer.enabled)
            {
                dropGold.linerMove.enabled = false;
                dropGold.followPlayer.enabled = true;
            }
        }
    }
}

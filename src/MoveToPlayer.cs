using UnityEngine;

/// <summary>
/// 飞向玩家: moves straight at the player's current position at speed; without a player it stays.
/// </summary>
public class MoveToPlayer : MoveBase
{
    public float speed = 600;

    void Update()
    {
        GameObject player = GameLogic.current != null ? GameLogic.current.playerMgr.GetPlayer() : null;
        if (player == null || !player.activeInHierarchy)
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, player.transform.position, speed * Time.deltaTime);
    }
}

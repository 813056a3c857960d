using UnityEngine;

/// <summary>
/// 掉落的金币: worth goldValue coins. It falls with linerMove; followPlayer takes over when a
/// magnet draws it.
/// </summary>
public class DropGold : MonoBehaviour
{
    public int goldValue = 1;
    public LinerMove linerMove;
    public Behaviour followPlayer;
}

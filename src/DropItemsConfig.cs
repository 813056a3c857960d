using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敌机的掉落配置: how many coins (both ends included) and the chance of one tool from the list.
/// </summary>
public class DropItemsConfig : MonoBehaviour
{
    public int minDropCoinCount;
    public int maxDropCoinCount;
    public float dropToolChance;
    public List<DropItem> dropToolList = new List<DropItem>();
}

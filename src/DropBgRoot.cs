/*
 * After startDelay, repeatedly spawns a random prefab from bgPrefabs at a random x of 200 to 439
 * and a y of 1436. Each spawn is parented under this object, and the next one waits a random
 * interval from dropIntervalRange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 主界面中掉落道具的往上飘
public class DropBgRoot : MonoBehaviour
{
    public List<GameObject> bgPrefabs;
    public Vector2 dropIntervalRange;
    public float startDelay = 2;
    private int oldIndex = -1;

    void Start()
    {
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        yield return new WaitForSeconds(startDelay);
        while (true)
        {
            int idx = Random.Range(0, bgPrefabs.Count);
            // 避免连续出现相同的item
            if (idx == oldIndex && bgPrefabs.Count > 1)
            {
                // Draws again in the same frame without yielding. With a single prefab, repeats
                // are allowed, so the loop cannot get stuck.
                continue;
            }
            oldIndex = idx;
            var dropItem = GameObject.Instantiate(bgPrefabs[oldIndex]);
            dropItem.transform.position = new Vector3(Random.Range(200, 440), 1436, 0);
            dropItem.transform.parent = this.transform;
            dropItem.SetActive(true);
            // The float overload of Random.Range includes both ends of dropIntervalRange.
            yield return new WaitForSeconds(Random.Range(dropIntervalRange.x, dropIntervalRange.y));
        }
    }
}

/*
 * Scripts a level as a chain of timed waves: Start schedules CreateWave1, and each wave method
 * spawns terrain and enemies through the LevelBase helpers and then uses Invoke to schedule the
 * next wave by name. Each delay is therefore measured from the moment the previous wave method
 * ran. Waves that spawn over time hand that work to a coroutine, which keeps running while later
 * waves begin. The chain ends in CreateWave6, which schedules ShowBossWarning and, four seconds
 * after it, OnBossComming.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevel4 : LevelBase
{
    public GameObject terrain1;
    public GameObject enemy10;
    public GameObject enemy11;
    public GameObject enemy12;
    public GameObject enemy55;
    public GameObject enemy56;
    public GameObject enemy57;
    public GameObject enemy58;

    public GameObject terrain2;

    public List<GameObject> randFallBg;
    public GameObject bgTopPrefab;

    protected override void Start()
    {
        base.Start();

        CreateFallingBg(bgTopPrefab, new Vector3(670, 1000f));

        // Invoke finds the method by its string name, so renaming a CreateWave method without
        // updating these strings breaks the chain at runtime rather than at compile time.
        Invoke("CreateWave1", 1f + entryDelay);
    }

    void CreateWave1()
    {
        CreateNormalEnemy(terrain1, new Vector3(0, 1136), null);

        StartCoroutine(DoCreateWave1());

        // Wave 2 starts ten seconds in while DoCreateWave1 is still running: its 21 steps wait
        // 0.7–0.8 s each, about 15–17 s in all.
        Invoke("CreateWave2", 10f);
    }

    protected virtual IEnumerator DoCreateWave1()
    {
        for(int i = 0; i < 21; ++i)
        {
            CreateNormalEnemy(enemy55, new Vector3(Random.Range(100, 540), 1236), null);

            // Integer Random.Range excludes its maximum, so this draws 0–99 and the second enemy,
            // 100 units higher, appears half the time.
            if(Random.Range(0, 100) < 50)
            {
                CreateNormalEnemy(enemy55, new Vector3(Random.Range(100, 540), 1336), null);
            }

            yield return new WaitForSeconds(Random.Range(0.7f, 0.8f));
        }
    }

    void CreateWave2()
    {
        // Both pieces use the same randomly chosen prefab; the second sits 700 units higher at x
        // 640 and is mirrored with flipX. randFallBg needs at least one entry for this index to
        // exist.
        int randIndex = Random.Range(0, randFallBg.Count);
        CreateFallingBg(randFallBg[randIndex], new Vector3(0, 1336));

        var check = CreateFallingBg(randFallBg[randIndex], new Vector3(640f, 2036));
        check.GetComponent<SpriteRenderer>().flipX = true;

        Invoke("CreateWave3", 1f);
    }

    void CreateWave3()
    {
        StartCoroutine(DoCreateWave3());

        Invoke("CreateWave4", 10f);
    }

    protected virtual IEnumerator DoCreateWave3()
    {
        for(int i = 0; i < 4; ++i)
        {
            CreateNormalEnemy(enemy10, new Vector3(Random.Range(230, 410), 1236), null);

            yield return new WaitForSeconds(3f);
        }
    }

    void CreateWave4()
    {
        CreateNormalEnemy(enemy11, new Vector3(320, 1236), null);

        Invoke("CreateWave5", 1f);
    }

    void CreateWave5()
    {
        StartCoroutine(DoCreateWave5());
    }

    protected virtual IEnumerator DoCreateWave5()
    {
        for(int i = 0; i < 12; ++i)
        {
            CreateNormalEnemy(enemy12, new Vector3(0, 1136), null);
            // The gap shrinks by 0.025 s per step, from 0.6 s down to 0.325 s, so the twelve
            // spawns take 5.55 s before wave 6 is called directly rather than through Invoke.
            yield return new WaitForSeconds(0.6f - i * 0.025f);
        }

        CreateWave6();
    }

    void CreateWave6()
    {
        CreateNormalEnemy(terrain2, new Vector3(0, 1236), null);

        StartCoroutine(DoCreateWave6());

        Invoke("ShowBossWarning", 27f);
        Invoke("OnBossComming", 31f);
    }

    protected virtual IEnumerator DoCreateWave6()
    {
        for(int i = 0; i < 10; ++i)
        {
            // Draws one of 101 values, 0–100: 61 of them give the row of three, 25 give enemy56
            // and 15 give enemy57.
            int randType = Random.Range(0, 101);
            if(randType <= 60)
            {
                // x stays within 100–339, so the third enemy of the row, 200 units to the right,
                // lands at most at 539.
                int x = Random.Range(100, 340);
                CreateNormalEnemy(enemy58, new Vector3(x, 1236), null);
                CreateNormalEnemy(enemy58, new Vector3(x + 100, 1236), null);
                CreateNormalEnemy(enemy58, new Vector3(x + 200, 1236), null);
            }
            else if(randType <= 85)
            {
                CreateNormalEnemy(enemy56, new Vector3(Random.Range(100, 540), 1236), null);
            }
            else
            {
                CreateNormalEnemy(enemy57, new Vector3(Random.Range(100, 540), 1236), null);
            }

            yield return new WaitForSeconds(Random.Range(1.6f, 2));
        }
    }

    void OnBossComming()
    {
        CreateBoss(new Vector3(320, 1236, 0));
    }
}

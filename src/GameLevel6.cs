/*
 * Drives a level through five waves chained with Invoke, starting from Start after entryDelay and
 * ending with the boss warning and OnBossComming. Each wave method starts coroutines that spawn
 * enemies over time and schedules the next wave by name. Because of this, a coroutine from one
 * wave often keeps spawning after the next wave has begun. Wave 1 runs two coroutines side by
 * side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevel6 : LevelBase
{
    public GameObject bgTop1;
    public GameObject enemy21;
    public GameObject enemy22;
    public GameObject enemy23;
    public GameObject enemy24;
    public GameObject enemy25;
    public GameObject enemy26;
    public GameObject enemy27;
    public GameObject enemy28;
    public GameObject enemy29;
    public GameObject enemy77;

    protected override void Start()
    {
        base.Start();

        CreateFallingBg(bgTop1, new Vector3(0, 1200f));

        Invoke("CreateWave1", 1f + entryDelay);
    }

    void CreateWave1()
    {
        StartCoroutine(DoCreateWave1());
        StartCoroutine(DoCreateWave1Sub());

        // DoCreateWave1Sub runs until about 9.6 s (a 6 s wait plus twelve 0.3 s steps), so its
        // last spawns overlap wave 2.
        Invoke("CreateWave2", 9f);
    }

    IEnumerator DoCreateWave1()
    {
        // Three passes over x 100, 540 and 220, one spawn every 0.7 s, give nine spawns over 6.3
        // s.
        for(int i = 0; i < 3; ++i)
        {
            CreateNormalEnemy(enemy21, new Vector3(100, 1236), null);
            yield return new WaitForSeconds(0.7f);

            CreateNormalEnemy(enemy21, new Vector3(540, 1236), null);
            yield return new WaitForSeconds(0.7f);

            CreateNormalEnemy(enemy21, new Vector3(220, 1236), null);
            yield return new WaitForSeconds(0.7f);
        }
    }

    IEnumerator DoCreateWave1Sub()
    {
        yield return new WaitForSeconds(6f);

        for(int i = 0; i < 12; ++i)
        {
            CreateNormalEnemy(enemy77, new Vector3(-100, 0), null);
            yield return new WaitForSeconds(0.3f);
        }
    }

    void CreateWave2()
    {
        CreateNormalEnemy(enemy22, new Vector3(320, 1526f), null);
        // Two enemy22 share one spawn point; only the second one is turned 90° about Z.
        GameObject after = CreateNormalEnemy(enemy22, new Vector3(320, 1526f), null);
        after.transform.rotation = Quaternion.Euler(0, 0, 90);


        StartCoroutine(DoCreateWave2());

        Invoke("CreateWave3", 6f);
    }

    IEnumerator DoCreateWave2()
    {
        // The enemy23 spawns begin 4 s in and take 4 s, so they continue 2 s into wave 3.
        yield return new WaitForSeconds(4);

        for(int i = 0; i < 10; ++i)
        {
            CreateNormalEnemy(enemy23, new Vector3(-50, 1000), null);
            yield return new WaitForSeconds(0.4f);
        }
    }

    void CreateWave3()
    {
        StartCoroutine(DoCreateWave3());

        Invoke("CreateWave4", 5f);
    }

    IEnumerator DoCreateWave3()
    {
        // The first enemy24 is turned 180° about Y; the one at x 490, half a second later, keeps
        // its default rotation.
        GameObject after = CreateNormalEnemy(enemy24, new Vector3(145f, 1236), null);
        after.transform.rotation = Quaternion.Euler(0, 180, 0);

        yield return new WaitForSeconds(0.5f);

        CreateNormalEnemy(enemy24, new Vector3(490, 1236), null);
    }

    void CreateWave4()
    {
        StartCoroutine(DoCreateWave4());

        Invoke("CreateWave5", 15f);
    }

    IEnumerator DoCreateWave4()
    {
        // Adding prefabs repeatedly weights the random pick: enemy25 comes up 4 times in 7,
        // enemy26 2 in 7 and enemy27 1 in 7.
        List<GameObject> enemys = new List<GameObject>();
        enemys.Add(enemy25);
        enemys.Add(enemy25);
        enemys.Add(enemy25);
        enemys.Add(enemy25);
        enemys.Add(enemy26);
        enemys.Add(enemy26);
        enemys.Add(enemy27);

        for(int i = 0; i < 13; ++i)
        {
            int x1 = Random.Range(70, 570);
            CreateNormalEnemy(enemys[Random.Range(0, enemys.Count)], new Vector3(x1, 1236), null);

            // The second enemy sits 150–249 units right of the first, and if that passes 540 it is
            // redrawn in 70–239. Example: x1 400 plus 200 gives 600, so x2 is redrawn; x1 100 plus
            // 180 keeps 280.
            int x2 = x1 + Random.Range(150, 250);
            if(x2 > 540)
            {
                x2 = Random.Range(70, 240);
            }
            CreateNormalEnemy(enemys[Random.Range(0, enemys.Count)], new Vector3(x2, 1236), null);

            yield return new WaitForSeconds(0.8f);
        }

        // After the 13 pairs, which take 10.4 s, one enemy28 closes the wave inside the 15 s
        // before wave 5.
        CreateNormalEnemy(enemy28, new Vector3(Random.Range(200, 440), 1236), null);
    }

    void CreateWave5()
    {
        StartCoroutine(DoCreateWave5());

        Invoke("ShowBossWarning", 24f);
        Invoke("OnBossComming", 28f);
    }

    IEnumerator DoCreateWave5()
    {
        for(int i = 0; i < 20; ++i)
        {
            // count is 5–7, so count - 1 is never below 4 and the divisor is never zero.
            int count = Random.Range(5, 8);
            int startX = Random.Range(40, 140);
            int endX = Random.Range(500, 600);
            // Integer division truncates the spacing, so the last enemy lands at or just left of
            // endX. Example: count 5, startX 100 and endX 550 give 450 / 4 = 112 and x 100, 212,
            // 324, 436, 548.
            int interval = (endX - startX) / (count - 1);

            for(int a = 0; a < count; ++a)
            {
                CreateNormalEnemy(enemy29, new Vector3(startX + interval * a, 1186), null);
            }

            // Twenty rows 0.6 s apart take 12 s, which ends well before the boss warning at 24 s.
            yield return new WaitForSeconds(0.6f);
        }
    }

    void OnBossComming()
    {
        CreateBoss(new Vector3(320, 945, 0));
    }
}

/*
 * Scripts a timed level of three waves followed by a boss. After the entry delay, each wave places
 * a terrain piece and starts coroutines that spawn enemy streams. Each wave then schedules the
 * next with a fixed Invoke delay. The third wave schedules the boss warning and the boss spawn.
 */
using UnityEngine;
using System.Collections;

public class GameLevel3 : LevelBase
{
    public GameObject terrain1;
    public GameObject terrain2;

    public GameObject enemy8;
    public GameObject enemy51;
    public GameObject enemy52;
    public GameObject enemy53;
    public GameObject enemy54;
    public GameObject enemy69;
    public GameObject enemy72;

    public GameObject terrain3;
    public GameObject bossMoveNet;

    protected override void Start()
    {
        base.Start();
        // Invoke finds the method by its string name, so renaming any wave method breaks the chain
        // without a compile error.
        Invoke("CreateWave1", this.entryDelay);
    }

    void CreateWave1()
    {
        CreateNormalEnemy(terrain1, new Vector3(0f, 1136f, 0f));

        StartCoroutine(DoCreateWave1());
        StartCoroutine(DoCreateWave1Sub());
        // The 23 s timer does not wait for the coroutines. DoCreateWave1 runs 2 + 12×0.5 +
        // 30×(0.4–0.6) = 20–26 s, so its tail can overlap wave 2.
        Invoke("CreateWave2", 23f);
    }

    IEnumerator DoCreateWave1()
    {
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 12; i++)
        {
            CreateNormalEnemy(enemy51, new Vector3(-100, 1136));

            yield return new WaitForSeconds(0.5f);
        }

        for (int i = 0; i < 30; i++)
        {
            // The integer Random.Range excludes its upper bound, so x falls in 200–439.
            CreateNormalEnemy(enemy52, new Vector3(Random.Range(200, 440), 1236f));

            yield return new WaitForSeconds(Random.Range(0.4f, 0.6f));
        }

    }

    IEnumerator DoCreateWave1Sub()
    {
        yield return new WaitForSeconds(7f);

        for (int i = 0; i < 10; i++)
        {
            // The fixed x of 700 lies outside the 200–439 lane used by the other streams.
            CreateNormalEnemy(enemy72, new Vector3(700f, 1236f));

            yield return new WaitForSeconds(0.5f);
        }
    }

    void CreateWave2()
    {
        CreateNormalEnemy(terrain2, new Vector3(0f, 1136f, 0f));

        StartCoroutine(createEnemy6());
        StartCoroutine(DoCreateWave2());
        Invoke("CreateWave3", 20);
    }


    IEnumerator DoCreateWave2()
    {
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 25; i++)
        {
            // This draws from 0–100, which is 101 values. Values 0–45 (46) give enemy51, 46–90
            // (45) give enemy52, and 91–100 (10) give enemy53.
            int rand = Random.Range(0, 101);
            if (rand <= 45)
            {
                CreateNormalEnemy(enemy51, new Vector3(Random.Range(200, 440), 1236f));
            }
            else if (rand <= 90)
            {
                CreateNormalEnemy(enemy52, new Vector3(Random.Range(200, 440), 1236f));
            }
            else
            {
                CreateNormalEnemy(enemy53, new Vector3(Random.Range(200, 440), 1236f));
            }

            // The float Range includes both ends, so each gap is 1.0–1.2 s.
            yield return new WaitForSeconds(Random.Range(1f, 1.2f));
        }
    }

    IEnumerator createEnemy6()
    {
        yield return new WaitForSeconds(5f);

        for (int i = 0; i < 4; i++)
        {
            CreateNormalEnemy(enemy8, new Vector3(Random.Range(260, 380), 1236f, 0f));

            yield return new WaitForSeconds(3f);
        }
    }

    void CreateWave3()
    {
        CreateNormalEnemy(terrain3, new Vector3(0f, 1136f, 0f));

        StartCoroutine(DoCreateWave3());
        // Both timers count from this call, so the warning comes 4 s before the boss appears.
        Invoke("ShowBossWarning", 24f);
        Invoke("OnBossComming", 28);
    }

    IEnumerator DoCreateWave3()
    {
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 15; i++)
        {
            // Values 0–80 (81 of 101) give enemy69, 81–85 (5) give enemy53, and 86–100 (15) give
            // enemy54.
            int rand = Random.Range(0, 101);
            if (rand <= 80)
            {
                CreateNormalEnemy(enemy69, new Vector3(Random.Range(200, 440), 1236f));
            }
            else if (rand <= 85)
            {
                CreateNormalEnemy(enemy53, new Vector3(Random.Range(200, 440), 1236f));
            }
            else
            {
                CreateNormalEnemy(enemy54, new Vector3(Random.Range(200, 440), 1236f));
            }

            yield return new WaitForSeconds(Random.Range(1f, 1.2f));
        }
    }

    protected override GameObject ShowBossWarning()
    {
        GameObject go = (GameObject)GameObject.Instantiate(bossMoveNet);
        go.transform.parent = GameLogic.current.bgRoot;
        // Position is world space, so it is set after parenting to place the warning object at
        // 320, 1536 regardless of bgRoot's transform.
        go.transform.position = new Vector3(320, 1536);
        return base.ShowBossWarning();
    }

    void OnBossComming()
    {
        CreateBoss(new Vector3(320f, 1236f, 0f));
    }
}

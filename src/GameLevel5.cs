/*
 * Runs a level as timed waves chained with Invoke: Start places the scrolling background and
 * schedules CreateWave1, and each wave spawns terrain or enemies through LevelBase and schedules
 * the next wave by method name. Timed spawning runs in coroutines that overlap the waves that
 * follow. CreateWave5 ends the chain by scheduling the boss warning and, four seconds later,
 * OnBossComming.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLevel5 : LevelBase
{
    public GameObject bgTopPrefab;

    public GameObject terrain1;
    public GameObject enemy14;
    public GameObject enemy15;
    public GameObject enemy16;
    public GameObject enemy59;
    public GameObject enemy60;
    public GameObject enemy61;
    public GameObject enemy62;
    public GameObject enemy74;    

    public GameObject terrain2;
    public GameObject terrain3;
    public GameObject terrain4;

    protected override void Start()
    {
        base.Start();

        var goBG = Instantiate(bgTopPrefab);
        goBG.transform.SetParent(GameLogic.current.bgRoot);

        // When the level is entered by crossing over, the background starts at speed 3000 instead
        // of the speed the prefab carries.
        if(isCrossingToLevel)
        {
            ScrollBgWithAcceleration bg = goBG.GetComponent<ScrollBgWithAcceleration>();
            bg.speed = 3000;
        }

        Invoke("CreateWave1", 1f + entryDelay);
    }

    void CreateWave1()
    {
        CreateNormalEnemy(terrain1, new Vector3(0, 1136), null);

        Invoke("CreateWave2", 10f);
    }

    void CreateWave2()
    {
        // Builds a fixed formation: five enemy15 at x 80–560, 120 apart, at y 1136; two rows of
        // six at x 65–575, 102 apart, at y 1236 and 1336; one enemy14 centred at y 1436; and two
        // enemy16 at x 170 and 470 at y 1536.
        for(int i = 0; i < 5; ++i)
        {
            CreateNormalEnemy(enemy15, new Vector3(80 + i * 120, 1136), null);
        }

        for(int i = 0; i < 6; ++i)
        {
            CreateNormalEnemy(enemy15, new Vector3(65 + i * 102, 1236), null);
        }

        for(int i = 0; i < 6; ++i)
        {
            CreateNormalEnemy(enemy15, new Vector3(65 + i * 102, 1336), null);
        }

        for(int i = 0; i < 1; ++i)
        {
            CreateNormalEnemy(enemy14, new Vector3( 320, 1436), null);
        }

        for(int i = 0; i < 2; ++i)
        {
            CreateNormalEnemy(enemy16, new Vector3(170 + i * 300, 1536), null);
        }

        Invoke("CreateWave3", 2f);
    }

    void CreateWave3()
    {
        CreateNormalEnemy(terrain2, new Vector3(0, 1136), null);

        StartCoroutine(DoCreateWave3());

        // Wave 4 comes 18 s later, and DoCreateWave3 needs 5 + 4 + 2 + 4 = 15 s, so both of its
        // groups finish before wave 4 starts.
        Invoke("CreateWave4", 18f);
    }

    IEnumerator DoCreateWave3()
    {
        yield return new WaitForSeconds(5f);

        for(int i = 0; i < 8; ++i)
        {
            CreateNormalEnemy(enemy74, new Vector3(-100, 1000), null);
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(2f);

        // The second group spawns under a temporary root so that it follows the same path
        // mirrored. The FXLifeTime component on that root is given a lifeTime of 10.
        var tempRoot = new GameObject("enemy74_temp_root");
        var fxLifeTime = tempRoot.AddComponent<WelviVio.FXLifeTime>();
        fxLifeTime.lifeTime = 10;
        // Position is set before parenting: with worldPositionStays false, SetParent keeps (640,
        // 0) as the local offset from enemyRoot.
        tempRoot.transform.localPosition = new Vector3(640, 0);
        tempRoot.transform.SetParent(GameLogic.current.enemyRoot, false);
        // Turning the root 180° about Y flips its local x axis. If the spawn position is applied
        // locally under the parent, a child at local x -100 sits at 740 from enemyRoot, which is
        // the mirror of -100 across x 320.
        tempRoot.transform.localRotation = Quaternion.Euler(0, 180, 0);

        for(int i = 0; i < 8; ++i)
        {
            CreateNormalEnemy(enemy74, new Vector3(-100, 1000), tempRoot.transform);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void CreateWave4()
    {
        CreateNormalEnemy(terrain3, new Vector3(0, 1136), null);

        StartCoroutine(DoCreateWave4());

        Invoke("CreateWave5", 10f);
    }

    IEnumerator DoCreateWave4()
    {
        for(int i = 0; i < 10; ++i)
        {
            // Ten enemy59 start at (640, -100), half a second apart, so the stream ends 5 s into
            // the 10 s before wave 5.
            CreateNormalEnemy(enemy59, new Vector3(640, -100), null);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void CreateWave5()
    {
        CreateNormalEnemy(terrain4, new Vector3(0, 1136), null);

        StartCoroutine(DoCreateWave5());

        Invoke("ShowBossWarning", 20f);
        Invoke("OnBossComming", 24f);
    }

    IEnumerator DoCreateWave5()
    {
        yield return new WaitForSeconds(2f);

        // Each of the two passes places enemy62 at the centre with four enemy61 set symmetrically
        // about x 320. After 0.4 s it adds a column of five enemy60 at x 320, from y 1290 to 1530
        // and 60 apart. The total is 2 + 2 × 6.4 = 14.8 s, which ends before the boss warning at
        // 20 s.
        for(int i = 0; i < 2; ++i)
        {
            CreateNormalEnemy(enemy62, new Vector3(320, 1191), null);
            CreateNormalEnemy(enemy61, new Vector3(200, 1311), null);
            CreateNormalEnemy(enemy61, new Vector3(255, 1241), null);
            CreateNormalEnemy(enemy61, new Vector3(385, 1241), null);
            CreateNormalEnemy(enemy61, new Vector3(440, 1311), null);
            yield return new WaitForSeconds(0.4f);

            CreateNormalEnemy(enemy60, new Vector3(320, 1290), null);
            CreateNormalEnemy(enemy60, new Vector3(320, 1350), null);
            CreateNormalEnemy(enemy60, new Vector3(320, 1410), null);
            CreateNormalEnemy(enemy60, new Vector3(320, 1470), null);
            CreateNormalEnemy(enemy60, new Vector3(320, 1530), null);
            yield return new WaitForSeconds(6f);
        }
    }

    void OnBossComming()
    {
        CreateBoss(new Vector3(320, 1035, 0));
    }
}

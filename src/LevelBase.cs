using UnityEngine;
using CalvaLor;
using WelviVio;

/// <summary>
/// 关卡基类: a level prefab's class spawns its waves from Start after entryDelay, with these
/// helpers; positions are local to the parent (the enemy root unless given).
/// </summary>
public class LevelBase : MonoBehaviour
{
    public float entryDelay = 1f;
    public bool isCrossingToLevel = false;
    public GameObject bossPrefab;
    public GameObject bossWarningPrefab;
    public string backMusic;

    protected virtual void Start()
    {
        if (!string.IsNullOrEmpty(backMusic))
        {
            TKAudioPlayManager.instance.PlayBackMusic(backMusic, TKAudioPlayManagerType.LOOP);
        }
    }

    protected GameObject CreateNormalEnemy(GameObject prefab, Vector3 pos, Transform parent = null)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(parent != null ? parent : GameLogic.current.enemyRoot, false);
        go.transform.localPosition = pos;
        return go;
    }

    protected GameObject CreateFallingBg(GameObject prefab, Vector3 pos)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(GameLogic.current.bgRoot, false);
        go.transform.localPosition = pos;
        return go;
    }

    protected void CreateBoss(Vector3 pos)
    {
        CreateNormalEnemy(bossPrefab, pos);
    }

    /// <summary>
    /// The warning is shown over the level and goes with it.
    /// </summary>
    protected virtual GameObject ShowBossWarning()
    {
        GameObject go = Instantiate(bossWarningPrefab);
        go.transform.SetParent(transform, false);
        go.transform.position = new Vector3(320, 568);
        return go;
    }

    /// <summary>
    /// 过关: no more waves.
    /// </summary>
    public void OnLevelPass()
    {
        CancelInvoke();
        StopAllCoroutines();
    }
}

/*
 * Bomb button: shows the stored bomb count, and when pressed, spends one bomb to damage every
 * enemy under the enemy root. Afterwards it locks for lockTime seconds while the two fill images
 * refill. startTime is the shared state between the use, cooldown and pickup paths: -1 means no
 * cooldown is running. A picked-up bomb makes the button usable at once only in that case.
 * Otherwise the running Go coroutine enables the button when the cooldown ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NTween;
using CalvaLor;
using WelviVio;
using BaaBaaPlane;

public class BombBtn : MonoBehaviour {
    public float lockTime;
    public Button theBtn;
    public Image process;
    public Image process2;
    public TweenScale getBombAnim;
    public Text leftCount;
    public GameObject hitEffect;
    public GameObject bombEffect;

    /// <summary>
    /// Time.time when the cooldown began, or -1 when none is running.
    /// </summary>
    private float startTime = -1;

    // Use this for initialization
    void Start() {
        Init();
    }

    /// <summary>
    /// Starts full and usable only when at least one bomb is stored.
    /// </summary>
    private void Init() {
        int bombCount = UserDataMgr.Instance.GetUserBombCount();
        leftCount.text = bombCount + "";
        if (bombCount > 0) {
            process.fillAmount = 1;
            process2.fillAmount = 1;
            theBtn.interactable = true;
        } else {
            process.fillAmount = 0;
            process2.fillAmount = 0;
            theBtn.interactable = false;
        }
    }

    public void OnUseBomb() {
        int bombCount = UserDataMgr.Instance.GetUserBombCount();
        // The interactable check also blocks use during the cooldown.
        if (bombCount < 1 || theBtn.interactable == false) {
            return;
        }
        GameLogic.current.ShakeCamera(1.0f, 10);
        // UpdateUserBombCount returns the new stored count, which drives the label and whether a
        // cooldown starts.
        int leftCount = UserDataMgr.Instance.UpdateUserBombCount(-1);
        this.leftCount.text = leftCount + "";

        process.fillAmount = 0;
        process2.fillAmount = 0;
        theBtn.interactable = false;

        StartCoroutine(HitEnemy());

        // With zero left no cooldown runs, so the button stays disabled until OnGetDropBomb adds a
        // bomb.
        if (leftCount > 0) {
            startTime = Time.time;
            StartCoroutine(Go());
        }

    }

    /// <summary>
    /// The bomb effect is a fresh instance placed on the player, while hit effects come from the
    /// object pool.
    /// </summary>
    private IEnumerator HitEnemy() {
        TKAudioPlayManager.instance.Play("audio|super_bang", TKAudioPlayManagerType.ONCE);

        //再生成一个也调用了hit的bang是为了玩家有良好的视觉效果，减少因需要break
        //而带来的复杂性
        if (bombEffect != null) {
            GameObject bombEffectIns = (GameObject)Instantiate(bombEffect);
            bombEffectIns.transform.SetParent(GameLogic.current.bombRoot);
            GameObject player = GameLogic.current.playerMgr.GetPlayer();
            bombEffectIns.transform.position = player.transform.position;
            bombEffectIns.transform.rotation = player.transform.rotation;
            bombEffectIns.SetActive(true);
        }

        // Damage lands 0.1 s after the sound and effect.
        yield return new WaitForSeconds(0.1f);
        int power = GetPowerByLevel();
        Transform enemyRoot = GameLogic.current.enemyRoot;
        // Only enemies under each child of enemyRoot are found, not components on enemyRoot
        // itself. Each one whose y is below 1136 plus its sprite height takes the hit.
        foreach (Transform child in enemyRoot) {
            Enemy[] enemyArr = child.GetComponentsInChildren<Enemy>();
            foreach (Enemy enemy in enemyArr) {
                if (enemy.transform.position.y < 1136 + enemy.spriteSize.y) {
                    enemy.OnHit(power);
                    if (hitEffect != null) {
                        GameObject hitEffectIns = GameObjectPool.current.GetObject(hitEffect);
                        hitEffectIns.transform.SetParent(GameLogic.current.bombRoot);
                        hitEffectIns.transform.position = enemy.transform.position;
                        hitEffectIns.transform.rotation = enemy.transform.rotation;
                        hitEffectIns.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 5000 for every level index.
    /// </summary>
    private int GetPowerByLevel() {
        int curLevelIndex = GameLogic.current.levelMgr.getCurLevelIndex();
        switch (curLevelIndex) {
            case 1: return 5000; break;
            case 2: return 5000; break;
            case 3: return 5000; break;
            case 4: return 5000; break;
            case 5: return 5000; break;
            case 6: return 5000; break;
            case 7: return 5000; break;
            case 8: return 5000; break;
            default: return 5000; break;
        }
    }

    public void OnGetDropBomb() {
        int leftCount = UserDataMgr.Instance.UpdateUserBombCount(1);
        this.leftCount.text = leftCount + "";

        // During a cooldown the button stays locked, and Go enables it when the time is up.
        if (startTime == -1) {
            process.fillAmount = 1;
            process2.fillAmount = 1;
            theBtn.interactable = true;
        }

        getBombAnim.enabled = true;
        // Rewinding first lets the pickup animation replay from the start on each pickup.
        getBombAnim.ResetToBeginning();
        getBombAnim.PlayForward();
    }

    /// <summary>
    /// Each frame the fill is elapsed/lockTime: with lockTime 4 and 1 s passed both images show
    /// 0.25. With lockTime 0 the first check already ends the cooldown.
    /// </summary>
    IEnumerator Go() {
        while (true) {
            float timePass = Time.time - startTime;
            if (timePass >= lockTime) {
                process.fillAmount = 1;
                process2.fillAmount = 1;
                theBtn.interactable = true;
                startTime = -1;
                yield break;
            }
            process.fillAmount = timePass / lockTime;
            process2.fillAmount = timePass / lockTime;
            yield return null;
        }
    }
}

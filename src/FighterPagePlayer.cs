/*
 * A selectable plane on the fighter setup screen. Unlock and level-up write the plane class to
 * user data and save PlayerPrefs. Gaining focus fires a demo shooter, shows the tail flame,
 * removes the gray tint and moves the plane 50 down at 1.2x scale. Losing focus undoes all of
 * that. Subclasses override focus and tint handling.
 */
using UnityEngine;
using WelviVio;
using BaaBaaPlane;
using CalvaLor;

// 战机设置界面的战机
public class FighterPagePlayer : MonoBehaviour {
    public int             	playerClass;                    // 初始等级提供1-3.最高5
    public int             	playerIndex;                    // 战机顺序
    public GameObject		defaultShooterPrefab;           // 默认的玩家子弹
    public Transform		shooterRoot;                    // 玩家子弹的父节点
    public Transform		tailRoot;                       // 尾焰的父节点

    private Vector3			oriPos;                         // 原始位置,获得焦点的时候会偏移

    public virtual void Start() {
        // oriPos is set to the origin here, so focus places the plane at local (0, -50, 0) and
        // unfocus puts it back at (0, 0, 0).
        oriPos = new Vector3(0f, 0f, 0f);
    }

    // 解锁
    public void OnPlayerUnlock() {
        playerClass = 1;
        UserDataMgr.Instance.UpdatePlayerClass(playerIndex, playerClass);
        PlayerPrefs.Save();
    }

    // 升级
    public void OnPlayerlevelUp() {
        // Class is capped at 5. Example: from 4 one call reaches 5, and the next call only logs an
        // error.
        if (playerClass >= 5) {
            Debug.LogError("战机等级已经达到上限");
            return;
        }
        playerClass++;
        UserDataMgr.Instance.UpdatePlayerClass(playerIndex, playerClass);
        PlayerPrefs.Save();

        // Only the first child of shooterRoot is updated, and only while a shooter is running,
        // that is while the plane has focus.
        if (shooterRoot.childCount > 0) {
            var playerShooter = shooterRoot.GetChild(0).GetComponent<PlayerShooter>();
            if (playerShooter != null) {
                playerShooter.pauseShoot(1f);                           // 升级之后暂停射击1秒钟.
                playerShooter.SetPowerClass(playerClass);
            }
        }
    }

    // 开始射击
    public void StartShoot() {
        // The class is reloaded from user data on each start, so the new shooter uses the saved
        // power.
        playerClass = UserDataMgr.Instance.GetPlayerClass(playerIndex);
        GameObject defaultShooter = Instantiate(defaultShooterPrefab) as GameObject;
        defaultShooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        defaultShooter.transform.SetParent(shooterRoot, false);
        defaultShooter.transform.localPosition = Vector3.zero;
        defaultShooter.SetActive(true);
        shooterRoot.gameObject.SetActive(true);
    }

    // 停止射击
    public void StopShoot() {
        shooterRoot.DestroyChildren();
    }

    // 获得焦点与丢失焦点
    public virtual void OnFocusChange(bool focus) {
        tailRoot.gameObject.SetActive(focus);
        SetToGray(!focus);

        if (focus) {
            StartShoot();
            transform.localPosition = new Vector3(oriPos.x, oriPos.y - 50f, oriPos.z);
            transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        } else {
            StopShoot();
            transform.localPosition = oriPos;
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    // 设置为灰色
    public virtual void SetToGray(bool gray) {
        var sr = GetComponent<SpriteRenderer>();
        if (gray) {
            sr.color = Color.gray;
        } else {
            sr.color = Color.white;
        }
    }
}

/*
 * Homing player bullet: on enable it flies straight under its LinerMove component for
 * linerMoveTime seconds, then picks an enemy and steers toward it each frame at a fixed speed.
 * Target choice sorts all enemies by height, keeps the lowest few that allow following and lie
 * inside the fixed bounds, and picks one of them at random. When the target goes away, Update
 * looks for another each frame, and the bullet keeps its last per-frame step in the meantime.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

//自动瞄准模式子弹 自动飞行能力
public class AutoFollowEnemyBullet : PlayerBullet {

    /// <summary>
    /// Seconds of straight LinerMove flight before homing starts.
    /// </summary>
    public float linerMoveTime = 1;
    /// <summary>
    /// Cap on how many of the lowest eligible enemies are in the random draw.
    /// </summary>
    public int maxCanFollowCount = 3;
    public float followSpeed = 600;
    LinerMove linerMove;
    Enemy targetEnemy;
    bool isStartFollow = false;

    /// <summary>
    /// oldMoveVector holds the last per-frame displacement, reused for drifting when there is no
    /// target.
    /// </summary>
    Vector2 moveVector = Vector2.zero;
    Vector2 oldMoveVector = Vector2.zero;
    /// <summary>
    /// Resets all homing state so a re-enabled bullet starts over, and seeds oldMoveVector with one
    /// frame of the straight-line speed.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        targetEnemy = null;
        isStartFollow = false;
        linerMove = this.gameObject.GetComponent<LinerMove>();
        linerMove.enabled = true;

        moveVector = Vector2.zero;
        oldMoveVector = new Vector2(linerMove.speed.x * Time.deltaTime, linerMove.speed.y * Time.deltaTime);

        // Invoke looks the method up by its string name, so renaming StopLinerMove silently breaks
        // homing.
        Invoke("StopLinerMove", linerMoveTime);
    }

    private void StopLinerMove() {
        isStartFollow = true;
        targetEnemy = findTarget();
    }

    /// <summary>
    /// Example: five eligible enemies with maxCanFollowCount 3 gives the three with the smallest y,
    /// one picked at random (the int Random.Range excludes Count). LinerMove is turned off only
    /// when a target is found.
    /// </summary>
    private Enemy findTarget() {
        Transform enemyRoot = GameLogic.current.enemyRoot;
        List<Enemy> enemyList = enemyRoot.GetComponentsInChildren<Enemy>().ToList();
        enemyList.Sort(comparePosY);

        List<Enemy> enemyCanFollowsList = new List<Enemy>();
        for (int i = 0; i < enemyList.Count; i++) {
            Enemy enemy = enemyList[i];
            Vector3 pos = enemy.transform.position;
            if (enemy.isAllowFollow && pos.y > 0 && pos.y < 1136 && pos.x > 0 && pos.x < 640) {
                enemyCanFollowsList.Add(enemy);
                if (enemyCanFollowsList.Count >= maxCanFollowCount) {
                    break;
                }
            }
        }
        if (enemyCanFollowsList.Count > 0) {
            linerMove.enabled = false;
            return enemyCanFollowsList[UnityEngine.Random.Range(0, enemyCanFollowsList.Count)];
        }
        return null;
    }

    /// <summary>
    /// Ascending order by world y, so lower enemies come first.
    /// </summary>
    private int comparePosY(Enemy enemy1, Enemy enemy2) {
        float enemyY_1 = enemy1.transform.position.y;
        float enemyY_2 = enemy2.transform.position.y;
        if (enemyY_1 > enemyY_2) {
            return 1;
        }
        else if(enemyY_1 < enemyY_2){
            return -1;
        }
        return 0;
    }

    void Update() {
        if (isStartFollow) {
            // A destroyed enemy also compares equal to null here, so a new target is searched for
            // every frame until one is found.
            if (targetEnemy == null) {
                targetEnemy = findTarget();
            }

            if (targetEnemy == null) {
                // If LinerMove is still on, no target was ever found and LinerMove keeps moving
                // the bullet; otherwise the last step is repeated.
                if (!linerMove.enabled) {
                    this.transform.position = new Vector3(transform.position.x + oldMoveVector.x, transform.position.y + oldMoveVector.y);
                }
            } else {
                Vector3 vector = (targetEnemy.transform.position - this.transform.position);
                float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
                angle += 90;
                this.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                // Scaling by followSpeed/distance makes the speed followSpeed: a vector (300,400)
                // is 500 long, so v is 1.2 and moveVector is (360,480), magnitude 600.
                float v = followSpeed / (Vector3.Distance(targetEnemy.transform.position, this.transform.position));
                moveVector.x = vector.x * v;
                moveVector.y = vector.y * v;

                oldMoveVector.x = moveVector.x * Time.deltaTime;
                oldMoveVector.y = moveVector.y * Time.deltaTime;
                this.transform.position = new Vector3(transform.position.x + oldMoveVector.x, transform.position.y + oldMoveVector.y);
            }
        }

    }

}

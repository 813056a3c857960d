/*
 * Base weapon for every ship. While enabled, it runs a coroutine that waits an optional start
 * delay, then fires a volley every shotInterval seconds while the object is on screen and not
 * paused. A volley plays the shot sound, calls createBullets (which subclasses replace) and can
 * shake the parent ShooterShake. The default createBullets spawns one bullet per shoot position
 * and offers getBulletsParent, updateNewBullet and createBulletsFinished as hooks. bulletIndex
 * counts spawned bullets for subclass pause rules.
 */
using System.Collections;
using System.Collections.Generic;
using CalvaLor;
using UnityEngine;

public class Shooter : MonoBehaviour
{

    //初始延迟时间
    public float startShotDelay;
    public float shotInterval = 1;

    public GameObject bulletPrefab;
    public List<Transform> shootPostions;
    public bool isNeedShake;
    public float shakeDuration = 0.1f;//抖动所需时间
    public float shakeAmount = 5; //抖动大小

    //控制射击的
    protected bool isCanShoot;
    public string tips;
    public AudioClip audioClip;
    private ShooterShake shooterShake;
    private bool isPause;
    public bool isAsBulletParent;//子弹是否以枪口位置为父节点
    /// <summary>
    /// Bullet spawners increment this and it is never reset here. EnemyShooter reads it for its
    /// pause rule.
    /// </summary>
    protected int bulletIndex;
    /// <summary>
    /// Kept so that OnDisable stops exactly the coroutine that OnEnable started.
    /// </summary>
    private Coroutine curShootCoroutine;

    /// <summary>
    /// 停止射击
    /// </summary>
    /// <param name="time">多长时间后继续</param>
    public virtual void pauseShoot(float time)
    {
        isPause = true;
        // Cancelling first makes a new pause replace an earlier one rather than stack with it.
        CancelInvoke("pauseFinished");
        Invoke("pauseFinished", time);
    }

    protected virtual void pauseFinished()
    {
        isPause = false;
    }

    protected virtual void Start()
    {
        // Looked up once on this object or a parent. If none is found, the shake step is skipped.
        shooterShake = GetComponentInParent<ShooterShake>();

    }

    private void Update()
    {
        //确保只能在屏幕内射击
        if (transform.position.x > 0)
        {
            if (transform.position.x < 640)
            {
                if (transform.position.y > 0)
                {
                    if (transform.position.y < 1136)
                    {
                        isCanShoot = true;
                        return;
                    }
                }
            }
        }
        isCanShoot = false;
    }

    protected virtual void OnEnable()
    {
        // Each enable starts a fresh loop, including the start delay.
        curShootCoroutine = StartCoroutine(Shoot());
    }

    protected virtual void OnDisable()
    {
        stopShoot();
    }

    /// <summary>
    /// 停止射击
    /// </summary>
    public void stopShoot()
    {
        if (curShootCoroutine != null)
        {
            StopCoroutine(curShootCoroutine);
        }
    }

    protected virtual IEnumerator Shoot()
    {
        if (startShotDelay > 0)
        {
            yield return new WaitForSeconds(startShotDelay);
        }
        else
        {
            // Without a delay, the loop still waits one frame before the first volley.
            yield return null;
        }

        while (true)
        {
            if (isCanShoot && isPause == false)
            {
                playShootAudio();
                createBullets();

                if (isNeedShake && shooterShake != null)
                {
                    shooterShake.duration = shakeDuration;
                    shooterShake.shakeAmount = shakeAmount;
				    shooterShake.Play();
                }
            }
            // The wait runs even when no volley fired. shotInterval is read again on every pass,
            // so interval changes take effect on the next wait.
            yield return new WaitForSeconds(shotInterval);
        }

    }

    protected virtual void playShootAudio()
    {
        if (audioClip != null && TKAudioPlayManager.instance != null)
        {
            TKAudioPlayManager.instance.Play(audioClip, WelviVio.TKAudioPlayManagerType.ONCE, false, null);
        }
    }

    protected virtual void createBullets()
    {
        foreach (var shootPos in shootPostions)
        {
            // A pooled bullet is tried first; a miss falls back to a new instance of the prefab.
            GameObject bullet = GameObjectPool.current.GetObject(this.bulletPrefab);
            if (bullet == null)
            {
                bullet = Instantiate(this.bulletPrefab) as GameObject;
            }
            if (isAsBulletParent)
            {
                bullet.transform.parent = shootPos;
            }
            else
            {
                // The base returns null, which places the bullet at the scene root. Subclasses
                // return their own bullet roots.
                bullet.transform.parent = getBulletsParent();
            }
            // Set after parenting as a world position, so the bullet sits on the muzzle whichever
            // parent is used.
            bullet.transform.position = shootPos.position;
            var bulletScript = bullet.GetComponent<Bullet>();
            if (bulletScript != null)
            {
                bulletScript.setShooter(this);
            }
            bullet.SetActive(true);
            bulletIndex++;
            // The hook runs after the bullet is active, so subclasses can set its velocity here.
            updateNewBullet(bullet);

        }
        // Runs once per volley, after every position has fired.
        createBulletsFinished();
    }

    protected virtual Transform getBulletsParent()
    {
        return null;
    }

    //更新新生成的子弹的属性，敌机不加偏差角就是向下发射的
    protected virtual void updateNewBullet(GameObject aBullet)
    {
    }

    //创建子弹子类有需求可以重写
    protected virtual void createBulletsFinished()
    {
    }

}

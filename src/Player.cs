/*
 * The player ship in play. Start loads the plane class, fires the default shooter, adds a
 * permanent magnet if the skill is owned and takes the revive count from server config. A 60-slot
 * ring buffer keeps recent positions for delayed lookups. Trigger hits go through invincibility,
 * then shield, then losing one HP. Pickups either swap the single drop shooter, add a shield,
 * magnet or bomb, or add coins. At zero HP the ship is deactivated and GameLogic is told, and
 * OnRevive restores it with one HP.
 */
using UnityEngine;
using CalvaLor;
using WelviVio;
using BaaBaaPlane;
using Env = BaaBaaPlane.Env;

public class Player : Spaceship {
    public int             	reviveCountUsed;            // 使用的免费复活次数      
    /// <summary>
    /// Start overwrites this only when the server value is 1 or more, so 0 or below keeps 2.
    /// </summary>
    public int				validReviveCount = 2;		// 可以使用的复活次数，这个次数由服务器下发，默认的是可以复活两次
    public int				playerClass;                // 战机等级
    public int             	playerIndex;                // 战机顺序
    public GameObject		defaultShooterPrefab;       // 默认的玩家子弹
    public Transform		shooterRootDefault;         // 玩家子弹的父节点
    public Transform		shooterRootDrop;            // 玩家子弹的父节点
    public Transform		magnetRoot;                 // 磁铁节点
    public GameObject		magnetEffectPrefab;         // 磁铁预设
    public bool             isHaveMagnetSkill;          // 是否有磁铁的技能

    public DropShooterMgr   dropShooterMgr;             // 掉落的子弹管理器

    public Transform		shieldRoot;                 // 护盾节点
    public GameObject		shieldEffectPrefab;         // 护盾预设

    public Transform		invincibleRoot;             // 无敌节点
    public GameObject		invincibleEffectPrefab;     // 无敌预设

    public PlayerLoseHpAnim playerLoseHpAnim;           // 玩家掉血动画
    public int				curHp = 3;                  // 目前血量,被击中一次就减少1
    protected GameObject    defaultShooter;             // 默认的子弹
    private int				curFrameindex;
    /// <summary>
    /// Update writes slot curFrameindex % 60, so each slot is overwritten every 60 updates.
    /// </summary>
    private Vector3[]		cachePositions = new Vector3[60];		// 玩家位置缓存,每一帧缓存一次，缓存最近60帧的位置

    protected override void Start() {
        // The class must be loaded before startShoot, which passes it to the shooter.
        playerClass = UserDataMgr.Instance.GetPlayerClass(playerIndex);

        // 射出默认的子弹
        startShoot();
        
        // 有磁铁就射出磁铁
        if (isHaveMagnetSkill) {
            GameObject magnetEffect = Instantiate(magnetEffectPrefab) as GameObject;
            MagnetEffect ef = magnetEffect.GetComponent<MagnetEffect>();
            if(ef != null){
                // An effectively endless lifetime keeps the skill magnet for the whole game.
                ef.lifeTime = float.MaxValue;
            }
            magnetEffect.transform.SetParent(magnetRoot);
            magnetEffect.transform.localPosition = Vector3.zero;
            magnetEffect.SetActive(true);
        }

        // 复活次数
        if(Env.ServerConfig.reviveCount >= 1){
            validReviveCount = Env.ServerConfig.reviveCount;
        }
    }

	void Update() {
        cachePositions[curFrameindex % cachePositions.Length] = transform.position;
        curFrameindex ++;
    }
	
    // 获取缓存的飞机位置
	public Vector3 getCachedPosition(int frameDelay){
        // Example: after 100 updates, curFrameindex is 100. frameDelay 1 reads slot 99 % 60 = 39,
        // the latest position. frameDelay 10 reads slot 30, written when the counter was 90. The
        // check frameDelay <= curFrameindex keeps the index from going negative early in play.
        if (frameDelay >= 0 && frameDelay <= cachePositions.Length && frameDelay <= curFrameindex) {
            int index = (curFrameindex - frameDelay) % cachePositions.Length;
            Vector3 cachedPos = cachePositions[index];
            // Unwritten slots hold zero, so they fall back to the current position. A ship really
            // at the origin also falls back.
            if (cachedPos != Vector3.zero) {
                return cachedPos;
            }
        }
        return transform.position;
    }

    public void startShoot() {                               	// 开始射击
        // 射出默认的子弹                
        defaultShooter = Instantiate(defaultShooterPrefab) as GameObject;
        defaultShooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        defaultShooter.transform.SetParent(shooterRootDefault);
        defaultShooter.transform.localPosition = Vector3.zero;
        defaultShooter.SetActive(true);

    }

    public void stopShoot() {                               	// 停止射击
        // Both the default shooter and any drop shooter are destroyed.
        shooterRootDefault.DestroyChildren();
        shooterRootDrop.DestroyChildren();
    }

    public virtual void OnTriggerEnter2D(Collider2D c) {
        // Enemies, static enemies, enemy bullets and bricks all count as hits. Pickups take the
        // drop_item tag, and any other tag is ignored.
        if (c.CompareTag("enemy") || c.CompareTag("enemy_static")) {
            OnHit();
        } else if (c.CompareTag("enemy_bullet")) {
            OnHit();
        } else if (c.CompareTag("drop_item")) {
            OnGetDropItem(c.gameObject);
        } else if (c.CompareTag("brick")) {
            OnHit();
        }
    }
    
    private void OnGetDropItem(GameObject item) {
        var di = item.GetComponent<DropItem>();
        // An object without DropItem is ignored, and no sound plays.
        if (di != null) {
            var type = di.dropItemType;
            switch (type) {
                case DropItemType.Gold:
                    GetDropGold(item);
                    break;
                    
                case DropItemType.Magnet:
                    GetDropMagnet();
                    break;
                    
                case DropItemType.Shooter_Row_Wave:
                    GetDropShooter(dropShooterMgr.rowWaveShooterPrefab);
                    break;
                    
                case DropItemType.Shooter_Auto_Follow:
                    GetDropShooter(dropShooterMgr.autoFollowShooterPrefab);
                    break;
                    
                case DropItemType.Shooter_Lian_Dao:
                    GetDropShooter(dropShooterMgr.lianDaoShooterPrefab);
                    break;
                    
                case DropItemType.Shooter_Liu_Xing:
                    GetDropShooter(dropShooterMgr.liuXingShooterPrefab);
                    break;
                    
                case DropItemType.Shooter_Ji_Qiang:
                    GetDropShooter(dropShooterMgr.jiQiangShooterPrefab);
                    break;
                    
                case DropItemType.Shooter_Laser_White:
                    GetDropShooter(dropShooterMgr.laserWhitePrefab);
                    break;
                    
                case DropItemType.Shooter_Laser_Green:
                    GetDropShooter(dropShooterMgr.laserGreenPrefab);
                    break;
                    
                case DropItemType.Shooter_Laser_Fire:
                    GetDropShooter(dropShooterMgr.laserFirePrefab); 
                    break;
                
                case DropItemType.Shooter_Fen_Lie:
                    GetDropShooter(dropShooterMgr.fenLieShooterPrefab);
                    break;
                
                case DropItemType.Shooter_Dao_Dan:
                    GetDropShooter(dropShooterMgr.daoDanShooterPrefab);
                    break;
                
                case DropItemType.Shooter_Gong_Jian:
                    GetDropShooter(dropShooterMgr.gongJianShooterPrefab);
                    break;
                
                case DropItemType.Shooter_Auto_Follow_Big:
                    GetDropShooter(dropShooterMgr.autoFollowShooterBigPrefab);
                    break;

                case DropItemType.Shield:
                    GetDropShield();
                    break;

                case DropItemType.Bomb:
                    GetDropBomb();
                    break;
            }
            
            // Gold has its own sound. Every other type plays the tool sound, including types the
            // switch does not handle.
            if(type == DropItemType.Gold) {
                TKAudioPlayManager.instance.Play("audio|get_drop_gold", TKAudioPlayManagerType.ONCE);
            } else {
                TKAudioPlayManager.instance.Play("audio|get_drop_tool", TKAudioPlayManagerType.ONCE);
            }
        }
    }
    
    private void GetDropShield() {
        // Any existing shield is replaced, so at most one shield is under shieldRoot.
        shieldRoot.DestroyChildren();
        GameObject shield = Instantiate(shieldEffectPrefab) as GameObject;
        shield.transform.SetParent(shieldRoot);
        shield.transform.localPosition = Vector3.zero;
    }

    private void GetDropBomb() {
        GameLogic.current.gamePanel.bombBtn.OnGetDropBomb();
    }

    protected virtual void GetDropShooter(GameObject shooterPrefab) {
        // Only one drop shooter is kept at a time. The default shooter sits under its own root and
        // stays.
        shooterRootDrop.DestroyChildren();
        GameObject shooter = Instantiate(shooterPrefab) as GameObject;
        shooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        shooter.transform.SetParent(shooterRootDrop);
        shooter.transform.localPosition = Vector3.zero;
        shooter.SetActive(true);
    }

    private void GetDropGold(GameObject dropGold) {
        GameLogic.current.AddCoin(dropGold.GetComponent<DropGold>().goldValue);
    }

    protected virtual void GetDropMagnet() {
        // With the skill, the permanent magnet from Start is kept, and a magnet pickup has no
        // effect.
        if (isHaveMagnetSkill) {
            return;
        }
        magnetRoot.DestroyChildren();
        GameObject magnet = Instantiate(magnetEffectPrefab) as GameObject;
        magnet.transform.SetParent(magnetRoot);
        magnet.transform.localPosition = Vector3.zero;
        magnet.SetActive(true);
    }

    public void OnHit() {
        // Checks run in order: a live invincibility effect absorbs the hit, and a shield comes
        // next. If the shield has ShieldHitAnim, that animation plays. Otherwise the shield is
        // destroyed at once.
        if (invincibleRoot.childCount > 0) {
            Debug.Log("攻击被无敌抵消");
        } else if (shieldRoot.childCount > 0) {
            var anim = shieldRoot.GetComponentInChildren<ShieldHitAnim>();
            if (anim != null) {
                anim.Play();
            } else {
                shieldRoot.DestroyChildren();
            }
            TKAudioPlayManager.instance.Play("audio|lose_hp", TKAudioPlayManagerType.ONCE);
            Debug.Log("攻击被护盾抵消");
        } else {
            OnLoseHp();
        }
    }
    
    public void OnLoseHp() {
        OnExplode();
        // Example: from 3 HP, hits leave 2 and then 1, each followed by two seconds of
        // invincibility. The third hit reaches 0, hides the ship and hands it to OnPlayerNoHp.
        curHp--;
        GameLogic.current.gamePanel.OnLoseHp();
        GameLogic.current.gamePanel.UpdateCurHp(curHp);
        if (curHp <= 0) {
            gameObject.SetActive(false);
            GameLogic.current.OnPlayerNoHp(this);
        } else {
            // Any earlier invincibility effect is replaced, so the two-second window restarts from
            // this hit.
            invincibleRoot.DestroyChildren();
            GameObject invincible = Instantiate(invincibleEffectPrefab) as GameObject;
            invincible.GetComponent<FXLifeTime>().lifeTime = 2f;
            invincible.transform.SetParent(invincibleRoot);
            invincible.transform.localPosition = Vector3.zero;
        }
        TKAudioPlayManager.instance.Play("audio|lose_hp", TKAudioPlayManagerType.ONCE);
        if (Setting.Vibration) {
            Handheld.Vibrate();
        }

        // 掉血动画
        playerLoseHpAnim.Play();
    }
    
    public void OnRevive() {
        curHp = 1;
        GameLogic.current.gamePanel.UpdateCurHp(curHp);

        // 显示无敌效果
        invincibleRoot.DestroyChildren();
        GameObject invincible = Instantiate(invincibleEffectPrefab) as GameObject;
        invincible.transform.SetParent(invincibleRoot);
        invincible.transform.localPosition = Vector3.zero;

        // 恢复飞机
        var drag = gameObject.GetComponent<DragItem>();
        // Drag state is reset before the ship is reactivated.
        drag.ResetState();
        gameObject.SetActive(true);

        TKAudioPlayManager.instance.Play("audio|revive", TKAudioPlayManagerType.ONCE);
    }
}

/*
 * Base enemy behaviour: health set on enable, damage from player bullets, a hit flash and a tinted
 * health bar, and a death routine. OnTriggerEnter2D routes bullet hits to OnHit and, when
 * isGoDieOnTouchPlayer is set, player contact straight to GoDie. GoDie does its work once per life
 * because of isAlreadyDied. It explodes, spawns drops from an optional DropItemsConfig, shows a
 * floating score, adds the score and destroys the object. Gold coins come from GameObjectPool and
 * ease out from the death point to random spots within the sprite size. Tool drops skip any tool
 * whose name already exists under the drop root.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TKAction;

public class Enemy : Spaceship {

	public int hp = 100;

	public int score = 10;

	/// <summary>
	/// Reset to hp on every OnEnable, so a re-enabled enemy starts at full health.
	/// </summary>
	protected int currentHP;

	public bool isGoDieOnTouchPlayer = false;

	public bool isAllowFollow = true;

	public SpriteRenderer hpBar;

	public float goldExplosionSpeed = 500;

	private HitColorAnim hitColorAnim;

	private SpineHitColorAnim spineHitColorAnim;

	/// <summary>
	/// Set by GoDie and read by subclasses such as DynamicBrick to skip work after death.
	/// </summary>
	protected bool isAlreadyDied = false;

	protected override void Start ()
	{
		base.Start();

		hitColorAnim = GetComponent<HitColorAnim>();
		spineHitColorAnim = GetComponent<SpineHitColorAnim>();
	}

	protected override void OnEnable ()
	{
		base.OnEnable();
		currentHP = hp;
	}

	protected virtual void OnTriggerEnter2D(Collider2D c)
	{
		if (c.CompareTag ("player_bullet"))
		{
			PlayerBullet bullet = c.GetComponent<PlayerBullet>();
			// power is read without a null check, so every collider tagged player_bullet must
			// carry a PlayerBullet.
			OnHit (bullet.power);
		}
		else if (c.CompareTag ("player") && isGoDieOnTouchPlayer)
		{
			GoDie();
		}
	}

	public virtual void OnHit(int hpLose)
	{
		currentHP -= hpLose;
		// Zero or below kills the enemy; damage beyond the remaining health is discarded.
		if(currentHP <= 0)
		{
			GoDie ();
		}
		else
		{
			// At most one flash component is enabled per hit. The sprite flash is tried first, and
			// a flash that is already running is left as it is.
			if (null != hitColorAnim && (!hitColorAnim.enabled)) {
				hitColorAnim.enabled = true;
			} else if (null != spineHitColorAnim && (!spineHitColorAnim.enabled)) {
				spineHitColorAnim.enabled = true;
			}

			if (null != hpBar)
			{
				//血条变化
				float rate = (currentHP / (hp * 1.0f));
				// The shader's _Fill gets the remaining fraction; for example, 30 of 100 gives
				// 0.3.
				hpBar.material.SetFloat ("_Fill", rate);

				//颜色变化 [100% - 50%] 绿色；[50%-0%] 黄色
				if (rate >= 0.5f) 
				{
					// Green fades to yellow above half health, then yellow to red below it. At
					// rate 0.75 the colour is (0.5, 1, 0); at 0.25 it is (1, 0.5, 0).
					float r = (1 - rate) * 2;
					float g = 1;
					hpBar.color = new Color (r, g, 0);
				}
				else 
				{
					float r = 1;
					float g = rate * 2;
					hpBar.color = new Color (r, g, 0);
				}
			}
		}
	}

	public virtual bool GoDie()
	{
		if(!isAlreadyDied)
		{
			// Flagged first, so any later call returns false without repeating the drops or the
			// score.
			isAlreadyDied = true;
            //爆炸动画
			OnExplode();

            //掉落物品
            CreatDropItem();
			
            //得分
            ShowPiaoFen();
            //加分
            GameLogic.current.AddScore(score);

			// Destroy takes effect at the end of the frame, so the drop and score steps above
			// still work with this transform.
			Destroy(gameObject);
			return true;
		}
		return false;
	}

    /// <summary>
    /// 创建掉落物品
    /// </summary>
    protected virtual void CreatDropItem()
    {
        DropItemsConfig dropItemConfig = GetComponent<DropItemsConfig>();
        if (null != dropItemConfig)
        {
            //生成金币
            CreateDropGold(dropItemConfig);
            //生成道具
            CreateDropTool(dropItemConfig);
        }
    }

    private void CreateDropGold(DropItemsConfig config)
    {
        // The int overload of Range excludes its max, hence the +1: min 2 and max 4 give 2, 3 or 4
        // coins.
        int dropCount = UnityEngine.Random.Range(config.minDropCoinCount,config.maxDropCoinCount + 1);
        if (dropCount < 1)
        {
            return;
        }
        // For small drops, the chance of one big coin replacing the whole drop grows with the
        // count: 4 coins gives 4/20 = 0.2.
        if (dropCount < 5)
        {
            //通过几率x次 换成大金币
            if (UnityEngine.Random.Range(0f, 1f) <= dropCount/20f)
            {
                DoCreateDropGold(1, true);
            }
            else
            {
                DoCreateDropGold(dropCount, false);
            }
        }
        else
        {
            //5个一组，25%几率，替换成大金币
            while (dropCount > 0)
            {
                // Works in groups of five. For example, 12 coins give two groups, each 25% likely
                // to become one big coin, followed by 2 plain coins.
                if(dropCount >= 5)
                {
                    if(UnityEngine.Random.Range(0,100) < 25)
                    {
                        DoCreateDropGold(1, true);
                    }
                    else
                    {
                        DoCreateDropGold(5, false);
                    }
                    dropCount -= 5;
                }
                else
                {
                    DoCreateDropGold(dropCount, false);
                    dropCount = 0;
                }               
            }
        }
    }

    private void DoCreateDropGold(int count,bool isBig)
    {
        GameObject goldPrefab = GameLogic.current.dropGoldPrefab;
        if (isBig)
        {
            goldPrefab = GameLogic.current.dropGoldBigPrefab;
        }

        Vector3 originPos = this.transform.position;
        float randomRangeX = this.spriteSize.x;
        float randonRangeY = this.spriteSize.y;
        // Each coin is first placed at its random target and its local position recorded, then
        // moved back to the origin so the tween carries it out to that spot.
        for (int i = 0; i < count; ++i){
            GameObject go = GameObjectPool.current.GetObject(goldPrefab);
            go.transform.position = new Vector3(originPos.x + UnityEngine.Random.Range(-randomRangeX,randomRangeX),
                originPos.y + UnityEngine.Random.Range(-randonRangeY,randonRangeY), originPos.z);
            go.transform.parent = GameLogic.current.dropGoldRoot;
            DropGold dropGlodComp = go.GetComponent<DropGold>();
            dropGlodComp.linerMove.enabled = true;
            dropGlodComp.followPlayer.enabled = false;
            go.SetActive(true);

            Vector3 finalPosition = go.transform.localPosition;
            go.transform.position = originPos;

            CCNode node = new CCNode();
            node.CombineGameObject(go);
            float distance = Vector3.Distance(originPos,finalPosition);
            // Duration scales with distance: 250 units at speed 500 takes 0.5 s, and CCEaseOut
            // with rate 2 slows the coin near the end.
            CCMoveTo moveTo = new CCMoveTo(distance / this.goldExplosionSpeed, new CCPoint(finalPosition.x,finalPosition.y));
            CCEaseOut easeOut = new CCEaseOut(moveTo, 2);
            node.RunAction(easeOut);
        }
        
    }

    private void CreateDropTool(DropItemsConfig config)
    {
        Vector3 originPos = this.transform.position;
        float randomRangeX = this.spriteSize.x;
        float randonRangeY = this.spriteSize.y;

        // A tool drops only if the list is non-empty, the chance is positive and the roll passes.
        if (config.dropToolList.Count > 0 && config.dropToolChance > 0 && UnityEngine.Random.Range(0f, 1f) <= config.dropToolChance)
        {
            //随机掉落一个道具
            for(int i = 0; i < 5; ++i)
            {
                // Up to five random picks are tried. A pick whose name already exists under
                // dropItemRoot is skipped, so if all five are skipped nothing drops.
                DropItem toolItem = config.dropToolList[UnityEngine.Random.Range(0,config.dropToolList.Count)];
                if (null != toolItem)
                {
                    GameObject go = GameObjectPool.current.GetObject(toolItem.gameObject);

                    //防止掉落两个相同的道具
                    if (checkExistDropItem(go.name))
                    {
                        continue;
                    }

                    float rangeX = originPos.x + UnityEngine.Random.Range(-randomRangeX, randomRangeX);
                    // x is clamped to 100..540; y is clamped only from below, at 100.
                    if(rangeX < 100)
                    {
                        rangeX = 100;
                    }
                    if(rangeX > 540)
                    {
                        rangeX = 540;
                    }
                    float rangeY = originPos.y + UnityEngine.Random.Range(-randonRangeY, randonRangeY);
                    if (rangeY < 100)
                    {
                        rangeY = 100;
                    }
                    go.transform.position = new Vector3(rangeX,rangeY); 
                    go.transform.parent = GameLogic.current.dropItemRoot;
                    go.SetActive(true);
                    break;
                }
                else
                {
                    Debug.LogError(gameObject.name + "掉落列表配置有误，存在空引用！");
                }                
            }                  
        }
    }

    /// <summary>
    /// Compares names with the direct children of dropItemRoot only.
    /// </summary>
    private bool checkExistDropItem(string name)
    {
        for (int i = 0; i < GameLogic.current.dropItemRoot.childCount; ++i)
        {
            Transform child = GameLogic.current.dropItemRoot.GetChild(i);
            if (name == child.name)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual void ShowPiaoFen()
    {
        Transform piaoFenRoot = GameLogic.current.gamePanel.gamePiaoFenRoot;
        GameObject piaoFenPrefab = GameLogic.current.piaoFenPrefab;
        if (piaoFenRoot != null && piaoFenPrefab != null)
        {
            var go = Instantiate<GameObject>(GameLogic.current.piaoFenPrefab);
            go.GetComponent<Text>().text = score + "";
            go.transform.SetParent(piaoFenRoot);
            // The world position is offset by 320 and 568 to get the label's local position under
            // piaoFenRoot.
            go.transform.localPosition = new Vector3(this.transform.position.x - 320, this.transform.position.y - 568);
            
        }
    }
}

// [play] A level: start, flying and shooting, waves and bosses, hits and pickups, bomb, pause, revive, end of run, level pass.
using System;
using System.IO;
using System.Linq;
using BaaBaaPlane;
using BaaBaaPlane.ResConfig;
using BaaBaaPlane.Stage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestBoot;

namespace Tests
{
    /// <summary>
    /// Each test starts from FreshData and a new boot, then moves time forward only through
    /// Engine.Run and Engine.Step. The helpers below read live game objects through
    /// GameLogic.current, which the pause test shows is null once a run has ended, so they work
    /// only while a level is on screen.
    /// </summary>
    public class PlayTests
    {
        /// <summary>Boots to the main screen, optionally with a server config text.</summary>
        static void MainScreen(string config = null)
        {
            // Data is reset before Boot, and the 8 seconds of running let the main screen come up;
            // the start button check stops the test at once if it did not.
            TestBoot.FreshData(config);
            TestBoot.Boot();
            Engine.Run(8f);
            Assert.NotNull(Find("start_btn"));
        }

        /// <summary>Starts a level as the level choice does (a higher level ends its crossing).</summary>
        static void Play(int level, int fighter = 1, string config = null)
        {
            MainScreen(config);
            // These are the two values the level choice sets: the fighter under Cur_Player_Index
            // and the level in Env.User. Both must be in place before the game stage is shown.
            PlayerPrefs.SetInt(UserDefaults.Cur_Player_Index, fighter);
            BaaBaaPlane.Env.User.curChooseLevelIndex = level;
            CalvaLor.SystemManager.showStage<GameStage>(StageRepository.GameStage.SceneName, true);
            // Level 1 starts at once. A higher level first plays the crossing, which the first
            // test sees still running at 2 s and finished by 7 s, so those levels get 7 seconds.
            Engine.Run(level == 1 ? 1f : 7f);
            Assert.NotNull(GameLogic.current.playerMgr.GetPlayer());
        }

        /// <summary>Level 1 with no more waves: a calm field.</summary>
        static void PlayQuiet(int fighter = 1, string config = null)
        {
            Play(1, fighter, config);
            // Passing the current level stops further waves, so hit, pickup and drop checks are
            // not disturbed by new enemies.
            Level.OnLevelPass();
        }

        static int Saved(string key) => PlayerPrefs.GetInt(key);
        /// <summary>
        /// Each of these properties is looked up again on every read, so it always reflects the
        /// current scene; Boss is null while no BossBase exists, which the boss tests poll for.
        /// </summary>
        static Player Fighter => GameLogic.current.playerMgr.GetPlayer().GetComponent<Player>();
        static LevelBase Level => GameLogic.current.levelMgr.GetComponentInChildren<LevelBase>();
        static Enemy[] Enemies => GameLogic.current.enemyRoot.GetComponentsInChildren<Enemy>();
        static BossBase Boss => UnityEngine.Object.FindObjectOfType<BossBase>();
        /// <summary>
        /// Loads the bundle file from streaming assets on every call and returns the named prefab;
        /// the bundle name is a path such as "prefab/game/bullet".
        /// </summary>
        static GameObject Asset(string bundle, string name) => AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundle)).LoadAsset<GameObject>(name);
        /// <summary>
        /// First throws when no pooled prefab matches, which fails the test instead of returning
        /// null.
        /// </summary>
        static GameObject Drop(Func<GameObject, bool> which) => GameObjectPool.current.pooledPrefabs.First(which);
        static GameObject Drop(DropItemType t) => Drop(p => p.GetComponent<DropItem>()?.dropItemType == t);

        static void RunUntil(Func<bool> done, float seconds)
        {
            // Polls in half-second runs and stops as soon as done() holds. For example, a 5-second
            // limit allows at most 10 runs of 0.5 s, and a condition already true runs nothing;
            // the assert below checks done() once more so a miss reports the limit.
            for (float t = 0; t < seconds && !done(); t += 0.5f) Engine.Run(0.5f);
            Assert.True(done(), "not reached in " + seconds + "s");
        }

        /// <summary>A copy of the prefab where the fighter is, as if it flew into it.</summary>
        static GameObject Touch(GameObject prefab)
        {
            // The pool's copy is used when it has one, otherwise a new instance. It is placed on
            // the fighter under dropItemRoot, so the next 0.1 s of play handles it as if the
            // fighter had flown into it.
            var go = GameObjectPool.current.GetObject(prefab) ?? UnityEngine.Object.Instantiate(prefab);
            go.transform.SetParent(GameLogic.current.dropItemRoot, false);
            go.transform.position = Fighter.transform.position;
            go.SetActive(true);
            Engine.Run(0.1f);
            return go;
        }

        /// <summary>The last hit point goes.</summary>
        static void Die()
        {
            // With curHp at 1, removing the invincibility children and stepping one frame lets the
            // OnHit below take the last point; the 1 second afterwards lets the death play out.
            Fighter.curHp = 1;
            Fighter.invincibleRoot.DestroyChildren();
            Engine.Step();
            Fighter.OnHit();
            Engine.Run(1f);
        }

        [Fact]
        public void LevelOneStartsAtOnceAndAHigherLevelAfterTheCrossing()
        {
            MainScreen();
            Tap("start_btn");
            Tap("level_1", 3f);
            // Starting by taps gives fighter 1, a score of 0 and three hit points shown as "x3".
            Assert.NotNull(Find("player_1(Clone)"));
            Assert.Equal("Score: 0", TextOf("cur_score_txt"));
            Assert.Equal("x3", TextOf("cur_hp_txt"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<TKAction.TKActionBehaviour>());

            // The second half starts level 3 with fighter 2 the way Play does. This shows the
            // crossing: at 2 s the door and the crossing fighter are present and the score is
            // hidden; 5 s later the real fighter has replaced the crossing one and the score
            // shows.
            MainScreen();
            PlayerPrefs.SetInt(UserDefaults.Cur_Player_Index, 2);
            BaaBaaPlane.Env.User.curChooseLevelIndex = 3;
            CalvaLor.SystemManager.showStage<GameStage>(StageRepository.GameStage.SceneName, true);
            Engine.Run(2f);
            Assert.NotNull(Find("left_door"));
            Assert.NotNull(Find("crossing_player_2(Clone)"));
            Assert.Null(Find("player_2(Clone)"));
            Assert.DoesNotContain("Score", Engine.ScreenText());
            Engine.Run(5f);
            Assert.Null(Find("crossing_player_2(Clone)"));
            Assert.NotNull(Find("player_2(Clone)"));
            Assert.Equal(3, GameLogic.current.levelMgr.getCurLevelIndex());
            Assert.Contains("Score: 0", Engine.ScreenText());
        }

        [Fact]
        public void TheFighterFollowsTheFingerInsideTheFieldAndItsShotsScore()
        {
            Play(1);
            Engine.Drag(new Vector2(320, 320), new Vector2(420, 520));
            // The fighter moves exactly to the finger's end point; dragging past the right edge
            // below keeps x within 0 to 640.
            Assert.Equal(new Vector3(420, 520), Fighter.transform.position);
            Engine.Drag(new Vector2(420, 520), new Vector2(900, 520));
            Assert.InRange(Fighter.transform.position.x, 0, 640);
            Engine.Drag(Fighter.transform.position, new Vector2(320, 320));

            // A large hit point total keeps enemy fire from ending the run during the 20-second
            // waits.
            Fighter.curHp = 1000;
            RunUntil(() => TextOf("cur_score_txt") != "Score: 0", 20f);
            Assert.NotNull(Find("piao_fen(Clone)"));
            // Only a coin well inside the field (x 50 to 590, y 200 to 1000) is chosen, so the
            // fighter can be dragged to it; the drag ends 40 below the coin, and the coin count
            // must change within 5 s.
            DropGold Coin() => GameLogic.current.dropGoldRoot.GetComponentsInChildren<DropGold>()
                .FirstOrDefault(c => c.transform.position.x > 50 && c.transform.position.x < 590 && c.transform.position.y > 200 && c.transform.position.y < 1000);
            RunUntil(() => Coin() != null, 20f);
            Engine.Drag(Fighter.transform.position, Coin().transform.position - new Vector3(0, 40));
            RunUntil(() => TextOf("cur_coin_txt") != "0", 5f);
        }

        [Fact]
        public void WavesComeThenTheWarningThenTheBoss()
        {
            Play(1);
            // 100000 hit points keep the fighter alive through up to 80 seconds of waves.
            Fighter.curHp = 100000;
            Engine.Run(4f);
            Assert.NotEmpty(Enemies);
            RunUntil(() => Find("boss_warning(Clone)") != null, 75f);
            // The warning comes first and the boss follows within 5 s; level 1's boss has index 1.
            Assert.Null(Boss);
            RunUntil(() => Boss != null, 5f);
            Assert.Equal(1, Boss.bossIndex);
        }

        [Fact]
        public void HitsCostHitPointsUnlessShieldedOrInvincible()
        {
            PlayQuiet();
            // The enemy bullet is stopped on the fighter, so after 0.1 s it has cost exactly one
            // hit point: x3 becomes x2.
            var bullet = UnityEngine.Object.Instantiate(Asset("prefab/game/bullet", "enemy_bullet"));
            bullet.GetComponent<LinerMove>().speed = Vector2.zero;
            bullet.transform.position = Fighter.transform.position;
            Engine.Run(0.1f);
            Assert.Equal("x2", TextOf("cur_hp_txt"));
            UnityEngine.Object.Destroy(bullet);
            // Called right after the bullet's hit, OnHit leaves curHp at 2, the fighter still
            // being invincible. The 2.5 s run lets that end before the shield is picked up.
            Fighter.OnHit();
            Assert.Equal(2, Fighter.curHp);
            Engine.Run(2.5f);
            Touch(Drop(DropItemType.Shield));
            Fighter.OnHit();
            Engine.Run(1f);
            // The shield takes the hit instead of a hit point and is used up; the next hit,
            // straight after, costs one point, 2 to 1.
            Assert.Equal(2, Fighter.curHp);
            Assert.Equal(0, Fighter.shieldRoot.childCount);
            Fighter.OnHit();
            Assert.Equal(1, Fighter.curHp);
        }

        [Fact]
        public void TheBombSpendsASavedBombClearsTheScreenAndLocks()
        {
            Play(1);
            Fighter.curHp = 1000;
            // 1136 is taken as the top of the screen, so the bomb is tested on at least three
            // enemies already on screen.
            RunUntil(() => Enemies.Count(e => e.transform.position.y < 1136) >= 3, 10f);
            var onScreen = Enemies.Where(e => e.transform.position.y < 1136).ToList();
            Tap("bomb_btn", 0.5f);
            // Unity's equality reports a destroyed object as null, so every enemy on screen was
            // removed by the bomb.
            Assert.All(onScreen, e => Assert.True(e == null));
            Assert.NotEqual("Score: 0", TextOf("cur_score_txt"));
            // The saved bomb count drops from the fresh 2 to 1, the same number as the left_count
            // label.
            Assert.Equal(1, Saved(UserDefaults.User_Bomb_Count));
            Assert.Equal("1", TextOf("left_count"));
            var button = Find("bomb_btn").GetComponent<Button>();
            Assert.False(button.interactable);
            // The button is locked after use and unlocks within 10 s.
            Engine.Run(10f);
            Assert.True(button.interactable);
            // Even after 11 s, longer than the lock, the button stays off once no saved bomb is
            // left.
            Tap("bomb_btn", 11f);
            Assert.Equal(0, Saved(UserDefaults.User_Bomb_Count));
            Assert.False(button.interactable);
        }

        [Fact]
        public void PauseStopsTheGameUntilResumedOrEnded()
        {
            Play(1);
            Tap("pause_btn");
            Assert.NotNull(Find("pause_panel(Clone)"));
            // Pausing sets timeScale to 0 and resuming sets it back to 1.
            Assert.Equal(0f, Time.timeScale);
            Tap("resume_btn");
            Assert.Null(Find("pause_panel(Clone)"));
            Assert.Equal(1f, Time.timeScale);
            Tap("pause_btn");
            Tap("end_btn", 3f);
            Assert.NotNull(Find("start_btn"));
            // Ending from pause returns to the main screen and clears GameLogic.current.
            Assert.Null(GameLogic.current);
        }

        [Fact]
        public void AtNoHitPointsTheRevivePanelOffersGoldOrOnceAnAdAndTheAdPlaysAtTheEnd()
        {
            // With this config the test sees gold revive prices of 300 and then 900, and no revive
            // panel after two revives.
            PlayQuiet(config: "reviveCount|2|300|900");
            // 1000 gold covers the second price: 1000 - 900 leaves the 100 checked below.
            PlayerPrefs.SetInt(UserDefaults.User_Gold_Count, 1000);
            Die();
            // Losing the last hit point stops time and shows the panel with the first price.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("300", TextOf("gold_revive_txt"));
            Tap("ad_revive");
            Assert.Equal(1, Fighter.curHp);
            Assert.Equal(1f, Time.timeScale);
            // The ad revive brings back one hit point and resumes at once; the reward ad itself is
            // marked to play when the run ends.
            Assert.True(UserDataMgr.Instance.isPlayRewardOnGameEnd);

            Engine.Run(3f);
            Die();
            Assert.Equal("900", TextOf("gold_revive_txt"));
            // The ad revive is offered only once, so neither it nor its loading button comes back.
            Assert.Null(Find("ad_revive"));
            Assert.Null(Find("ad_revive_loading"));
            Tap("gold_revive_btn");
            Assert.Equal(100, Saved(UserDefaults.User_Gold_Count));
            Assert.True(Fighter.gameObject.activeSelf);

            Engine.Run(3f);
            // The index is read before the third death so the end-of-run ad shows as exactly one
            // more.
            int ads = AdMgr.Instance.GetCurShowRewardAdIndex();
            Die();
            // After two revives the run ends with no panel, and the marked ad plays then.
            Assert.Null(Find("revive_panel(Clone)"));
            Engine.Run(3f);
            Assert.NotNull(Find("start_btn"));
            Assert.Equal(ads + 1, AdMgr.Instance.GetCurShowRewardAdIndex());
        }

        [Fact]
        public void TheEndOfARunSavesTheCoinsAndOnlyAHigherBestScore()
        {
            PlayQuiet();
            PlayerPrefs.SetInt(UserDefaults.User_Best_Score, 15);
            GameLogic.current.AddScore(10);
            // Two pooled coins of value 5 each make the 10 on the coin label.
            Touch(Drop(p => p.GetComponent<DropGold>()?.goldValue == 5));
            Touch(Drop(p => p.GetComponent<DropGold>()?.goldValue == 5));
            Assert.Equal("10", TextOf("cur_coin_txt"));
            Die();
            Tap("give_up_btn", 3f);
            Assert.NotNull(Find("start_btn"));
            // Giving up saves the coins, 500 + 10 = 510, while the score of 10 does not replace
            // the higher best of 15.
            Assert.Equal(510, Saved(UserDefaults.User_Gold_Count));
            Assert.Equal(15, Saved(UserDefaults.User_Best_Score));

            PlayQuiet();
            GameLogic.current.AddScore(20);
            Tap("pause_btn");
            Tap("end_btn", 3f);
            // A second run ended from pause saves its score of 20 as the best.
            Assert.Equal(20, Saved(UserDefaults.User_Best_Score));
        }

        [Fact]
        public void TheBossDiesTheNextLevelUnlocksAndOpensBehindTheDoor()
        {
            Play(1);
            Fighter.curHp = 1000;
            // Invoke with no delay calls the level's OnBossComming by name, bringing the boss
            // without waiting through the waves.
            Level.Invoke("OnBossComming", 0f);
            Engine.Run(3f);
            var boss = Boss;
            boss.OnHit(boss.hp / 2);
            Engine.Step();
            // Half the boss's hit points leave it alive and the unlock index still at 1.
            Assert.True(boss != null);
            Assert.Equal(1, Saved(UserDefaults.Cur_Unlock_Level_Index));
            boss.OnHit(boss.hp / 2);
            Engine.Run(0.1f);
            Assert.Null(Boss);
            // Killing the boss raises the unlock index to 2 at once and hides the score while the
            // level change plays.
            Assert.Equal(2, Saved(UserDefaults.Cur_Unlock_Level_Index));
            Assert.DoesNotContain("Score", Engine.ScreenText());
            Engine.Run(6f);
            Assert.NotNull(Find("left_door"));
            RunUntil(() => Find("boss_balance_ui") != null, 3f);
            // The results panel names level 1 and a best time for boss 1 is saved.
            Assert.Equal("1", TextOf("level_txt"));
            Assert.True(PlayerPrefs.GetFloat(UserDefaults.Boss1_Best_Time) > 0);
            RunUntil(() => Find("boss_balance_ui") == null, 6f);
            // When the panel closes the next level object is a GameLevel4; the door then goes, the
            // score returns and the fighter again has its default shooters.
            Assert.IsType<GameLevel4>(Level);
            RunUntil(() => Find("left_door") == null, 3f);
            Assert.Contains("Score", Engine.ScreenText());
            Assert.NotEmpty(Fighter.shooterRootDefault.GetComponentsInChildren<PlayerShooter>());
        }

        [Fact]
        public void AfterTheLastLevelPlayWrapsToLevelOneAndTheUnlockNeverGoesDown()
        {
            Play(8, 3);
            // The unlock index is set above 8 before the boss dies, to show that passing level 8
            // does not lower it.
            PlayerPrefs.SetInt(UserDefaults.Cur_Unlock_Level_Index, 12);
            Fighter.curHp = 1000;
            Level.Invoke("OnBossComming", 0f);
            Engine.Run(1f);
            Assert.Equal(8, Boss.bossIndex);
            Boss.OnHit(Boss.hp);
            // After the last level, play goes on at level index 1, whose level object is a
            // GameLevel3, and the unlock index stays at 12.
            RunUntil(() => GameLogic.current.levelMgr.getCurLevelIndex() == 1, 20f);
            Assert.IsType<GameLevel3>(Level);
            Assert.Equal(12, Saved(UserDefaults.Cur_Unlock_Level_Index));
        }

        [Fact]
        public void BossEightsSecondFormFiresWithItsFireAnimationEveryRound()
        {
            Play(8, 3);
            Fighter.curHp = 1000;
            // The fighter stops shooting so its fire cannot kill the boss while the test waits for
            // its second form.
            Fighter.stopShoot();
            Level.Invoke("OnBossComming", 0f);
            Engine.Run(1f);
            var boss = (BossLv8)Boss;
            // 3/5 of the boss's hit points bring on the form change, seen as the "back_change"
            // animation.
            boss.OnHit(boss.hp * 3 / 5);
            RunUntil(() => boss.spineAnim.AnimationName == "back_change", 60f);
            // In each of two rounds, shootRoot1 turning on must come with the "fight_1" animation,
            // and the root must turn off again within 6 s.
            for (int round = 0; round < 2; round++)
            {
                RunUntil(() => boss.shootRoot1.activeSelf, 16f);
                Assert.Equal("fight_1", boss.spineAnim.AnimationName);
                RunUntil(() => !boss.shootRoot1.activeSelf, 6f);
            }
        }

        [Fact]
        public void TheCameraEffectsProxyShakesOnlyWithItsShakeOn()
        {
            PlayQuiet();
            // An existing CameraShake is reused; otherwise one is added, so shake can be read
            // either way.
            var shake = Camera.main.GetComponent<WelviVio.CameraShake>() ?? Camera.main.gameObject.AddComponent<WelviVio.CameraShake>();
            void Effect(bool on)
            {
                // The object starts inactive so bShake and shakeTime are set before the proxy's
                // Awake and OnEnable run on activation.
                var go = new GameObject("camera_effect");
                go.SetActive(false);
                var proxy = go.AddComponent<TKCameraEffectsProxy>();
                proxy.bShake = on;
                proxy.shakeTime = 1f;
                go.SetActive(true);
                Engine.Run(0.2f);
            }
            Effect(false);
            // With bShake off the camera does not shake; with it on, shake is above 0.
            Assert.Equal(0f, shake.shake);
            Effect(true);
            Assert.True(shake.shake > 0f);
        }

        [Fact]
        public void AnEnemyFlashesLosesHitPointsAndDiesOnceIntoScoreCoinsAndATool()
        {
            Play(1);
            Fighter.curHp = 1000;
            // GetType is compared exactly, so only a plain Enemy is chosen and no subclass.
            RunUntil(() => Enemies.Any(e => e.GetType() == typeof(Enemy)), 10f);
            Level.OnLevelPass();
            var enemy = Enemies.First(e => e.GetType() == typeof(Enemy));
            var drops = enemy.GetComponent<DropItemsConfig>();
            // Fixing the coin count at 7 and the tool chance at 1 makes the drops exact. The score
            // is parsed from the last word of "Score: N".
            drops.minDropCoinCount = drops.maxDropCoinCount = 7;
            drops.dropToolChance = 1;
            int score = int.Parse(TextOf("cur_score_txt").Split(' ').Last());
            // Old coins and tools are cleared and a step lets the removal finish, so only this
            // enemy's drops are counted.
            GameLogic.current.dropGoldRoot.DestroyChildren();
            GameLogic.current.dropItemRoot.DestroyChildren();
            Engine.Step();

            enemy.OnHit(enemy.hp - 1);
            // A hit that leaves one hit point turns on the flash, which turns off within 0.5 s.
            Assert.True(enemy.GetComponent<HitColorAnim>().enabled);
            Engine.Run(0.5f);
            Assert.False(enemy.GetComponent<HitColorAnim>().enabled);
            // The first hit of 1 kills; the second must not count a second death, so the score
            // rises by 10 once and there is a single tool.
            enemy.OnHit(1);
            enemy.OnHit(1);
            Engine.Step();
            Assert.True(enemy == null);
            Assert.Equal("Score: " + (score + 10), TextOf("cur_score_txt"));
            // seven coins are worth seven, whether a group of five became a big coin or not
            Assert.Equal(7, GameLogic.current.dropGoldRoot.GetComponentsInChildren<DropGold>().Sum(c => c.goldValue));
            Assert.Single(GameLogic.current.dropItemRoot.GetComponentsInChildren<DropItem>());
        }

        [Fact]
        public void DropChanceAndCoinCountRangeHoldAndNeverTwoToolsOfAKindOnScreen()
        {
            PlayQuiet();
            var prefab = Asset("prefab/game/enemy", "enemy");
            // Each enemy gets its drop settings, and one step before GoDie lets it start up; the
            // step after the loop lets the drops appear.
            void Kill(int count, float chance, int coins)
            {
                for (int i = 0; i < count; i++)
                {
                    var e = UnityEngine.Object.Instantiate(prefab, GameLogic.current.enemyRoot);
                    e.transform.position = new Vector3(320, 900);
                    var config = e.GetComponent<DropItemsConfig>();
                    config.dropToolChance = chance;
                    config.minDropCoinCount = config.maxDropCoinCount = coins;
                    Engine.Step();
                    e.GetComponent<Enemy>().GoDie();
                }
                Engine.Step();
            }
            Kill(20, 0, 0);
            // With no chance and no coins, 20 deaths leave no tool and no coin.
            Assert.Empty(GameLogic.current.dropItemRoot.GetComponentsInChildren<DropItem>());
            Assert.Empty(GameLogic.current.dropGoldRoot.GetComponentsInChildren<DropGold>());
            Kill(20, 0, 1);   // 0 or 1 coin each: the top of the range is included
            Assert.InRange(GameLogic.current.dropGoldRoot.GetComponentsInChildren<DropGold>().Length, 1, 20);
            // At a tool chance of 1, 40 deaths still leave no two tools with the same name, and
            // more than three kinds on screen.
            Kill(40, 1, 0);
            var names = GameLogic.current.dropItemRoot.GetComponentsInChildren<DropItem>().Select(d => d.name).ToList();
            Assert.Equal(names.Distinct().Count(), names.Count);
            Assert.True(names.Count > 3);
        }

        [Fact]
        public void EachDropKindActsOnTheFighter()
        {
            PlayQuiet();
            // Every DropItemType whose name starts with "Shooter_" is a weapon pickup.
            var weapons = Enum.GetValues(typeof(DropItemType)).Cast<DropItemType>().Where(t => t.ToString().StartsWith("Shooter_")).ToList();
            var shooters = weapons.Select(t =>
            {
                // A picked-up item is deactivated, and the drop shooter root then holds exactly
                // one shooter, so a new weapon replaces the last one.
                Assert.False(Touch(Drop(t)).activeSelf);
                Assert.Equal(1, Fighter.shooterRootDrop.childCount);
                return Fighter.shooterRootDrop.GetChild(0).GetComponent<PlayerShooter>().name;
            }).ToList();
            // The weapon pickups give 12 different shooters.
            Assert.Equal(12, shooters.Distinct().Count());
            Touch(Drop(DropItemType.Gold));
            Assert.Equal("1", TextOf("cur_coin_txt"));
            Touch(Drop(DropItemType.Shield));
            Assert.Equal(1, Fighter.shieldRoot.childCount);
            Touch(Drop(DropItemType.Bomb));
            // A bomb pickup raises the fresh 2 saved bombs to 3, and the label follows.
            Assert.Equal(3, Saved(UserDefaults.User_Bomb_Count));
            Assert.Equal("3", TextOf("left_count"));
            Touch(Drop(DropItemType.Magnet));
            // the magnet draws a coin falling nearby
            var coin = GameObjectPool.current.GetObject(Drop(DropItemType.Gold));
            coin.transform.SetParent(GameLogic.current.dropGoldRoot, false);
            // The coin is placed 200 right and 200 up from the fighter; reaching the counter
            // within 1 s shows the magnet pulls it in.
            coin.transform.position = Fighter.transform.position + new Vector3(200, 200);
            coin.SetActive(true);
            Engine.Run(1f);
            Assert.Equal("2", TextOf("cur_coin_txt"));
        }

        [Fact]
        public void TheLaserFighterHurtsTheEnemyInItsBeamEveryInterval()
        {
            // Fighter 3 is used, and the enemy is stopped 500 above it, in the path of its beam.
            PlayQuiet(3);
            var enemy = UnityEngine.Object.Instantiate(Asset("prefab/game/enemy", "enemy"), GameLogic.current.enemyRoot);
            enemy.GetComponent<LinerMove>().speed = Vector2.zero;
            enemy.transform.position = Fighter.transform.position + new Vector3(0, 500);
            Engine.Run(0.5f);
            Assert.True(enemy != null);
            // After 0.5 s the enemy is hurt but alive; within 1 more second it dies and gives a
            // score of 10.
            Assert.True(enemy.GetComponent<HitColorAnim>().enabled);
            Engine.Run(1f);
            Assert.True(enemy == null);
            Assert.Equal("Score: 10", TextOf("cur_score_txt"));
        }

        [Fact]
        public void ShotsLeavingTheFieldGoBackToThePoolAndAreReused()
        {
            PlayQuiet();
            Engine.Run(10f);
            // Inactive bullets kept by the pool are counted along with the flying ones under
            // playerBulletsRoot.
            var bullets = GameObjectPool.current.GetComponentsInChildren<PlayerBullet>(true).Concat(GameLogic.current.playerBulletsRoot.GetComponentsInChildren<PlayerBullet>()).ToArray();
            // Ten seconds of fire stay within 60 bullets, some inactive, because bullets that
            // leave are returned to the pool and used again.
            Assert.InRange(bullets.Length, 1, 60);
            Assert.Contains(bullets, b => !b.gameObject.activeSelf);
            // Active bullets are all between y -300 and 1900, so the ones that leave the field do
            // not keep flying.
            Assert.All(bullets.Where(b => b.gameObject.activeSelf), b => Assert.InRange(b.transform.position.y, -300, 1900));
            var stray = new GameObject("stray");
            // An object not made from a pooled prefab is refused by PoolObject, and GetObject
            // returns null for it.
            Assert.False(GameObjectPool.current.PoolObject(stray));
            Assert.Null(GameObjectPool.current.GetObject(stray));
        }
    }
}

/*
 * Base bullet holding the damage power and the shooter that fired it, with empty enable and
 * disable hooks for subclasses.
 */
using UnityEngine;


//子弹有两种 一种由玩家发射（玩家的子弹）一种由BOSS或敌机发射（敌人的子弹）
[RequireComponent(typeof(Rigidbody2D))]
public class Bullet : MonoBehaviour {

    //是那种射击者发出的，可能是敌人或者玩家
    Shooter shooter;
    public int power = 1;

    //子弹的描述，调试用，不影响逻辑
    public string tips;
    public Shooter getShooter() {
        return shooter;
    }

    public void setShooter(Shooter obj) {
        shooter = obj;
    }

    virtual protected void OnEnable() {

    }
    virtual protected void OnDisable() {

    }
}

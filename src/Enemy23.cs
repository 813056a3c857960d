/*
 * One second after Start, this enemy turns off its LinerMove and turns on MoveToPlayer, so it
 * switches to chasing the player.
 */
using UnityEngine;

public class Enemy23 : Enemy {

    protected override void Start() {
        base.Start();
        Invoke("goToPlayer", 1.0f);
    }

    private void goToPlayer() {
        gameObject.GetComponent<LinerMove>().enabled = false;
        gameObject.GetComponent<MoveToPlayer>().enabled = true;
    }
    
}

/*
 * Creates the ship for the currently selected plane under playerRoot and keeps the instance for
 * GetPlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using BaaBaaPlane;

public class PlayerMgr : MonoBehaviour {
    public List<GameObject>		playerPrefabs;

    private GameObject playerIns;

    public GameObject GetPlayer() {
        // This is null until CreatePlayer has run.
        return playerIns;
    }
    
    public GameObject CreatePlayer() {
        var curPlayerIndex = UserDataMgr.Instance.GetCurPlayerIndex();
        // The stored index is 1-based, so index 1 picks playerPrefabs[0]. The ship starts at world
        // (320, 320).
        playerIns = Instantiate(playerPrefabs[curPlayerIndex-1]) as GameObject;
        playerIns.transform.SetParent(GameLogic.current.playerRoot);
        playerIns.transform.position = new Vector3(320, 320);
        return playerIns;
    }
}

/*
 * Holds inspector-assigned references: a list of shooter drop items and one prefab slot per
 * shooter or laser type. It has no behaviour of its own, so any choice among these prefabs is made
 * by code that reads these fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropShooterMgr : MonoBehaviour
{
	public List<GameObject> allShooterDropItems;

	public GameObject rowWaveShooterPrefab;
	public GameObject autoFollowShooterPrefab;
	public GameObject lianDaoShooterPrefab;
	public GameObject liuXingShooterPrefab;

	public GameObject jiQiangShooterPrefab;
	public GameObject laserWhitePrefab;
	public GameObject laserGreenPrefab;
	public GameObject laserFirePrefab;
	public GameObject fenLieShooterPrefab;
	public GameObject daoDanShooterPrefab;
	public GameObject gongJianShooterPrefab;

	public GameObject autoFollowShooterBigPrefab;
}

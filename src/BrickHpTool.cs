/*
 * Holds a brick hit-point value and also runs in edit mode, not only in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BrickHpTool : MonoBehaviour
{
	public int brickHp = 500;
}

/*
 * Marks the GameObject it is attached to; the component has no fields or logic.
 */
using UnityEngine;

namespace FennoDor.Battle.LevelHelper
{
	public class BattlePlane : MonoBehaviour 
	{
		public BattlePlane()
        {
        }
	}
}

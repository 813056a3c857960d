/*
 * Holds five damage-per-second targets; power class n reads value[n - 1].
 */
using UnityEngine;

public class SumPowerList : MonoBehaviour
{
    public int[] value = new int[5];
}

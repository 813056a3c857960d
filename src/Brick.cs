/*
 * Empty marker component. The attribute makes Unity add a Rigidbody2D to any object that gets it.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody2D))]
public class Brick :MonoBehaviour
{

}

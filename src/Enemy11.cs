/*
 * Extends the base death so it also destroys theLight when set. When base.GoDie returns false,
 * nothing is destroyed and false is returned.
 */
using UnityEngine;

public class Enemy11 : Enemy
{
    public GameObject theLight;

    public override bool GoDie()
    {
        if (base.GoDie())
        {
            if(theLight != null)
            {
                DestroyObject(theLight);
            }
            DestroyObject(this.gameObject);
            return true;
        }
        return false;
    }
}

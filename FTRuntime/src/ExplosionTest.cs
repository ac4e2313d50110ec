/*
 * Pressing C takes each listed rigidbody out of kinematic mode and blasts it away from this object
 * with an impulse reaching 50 units.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionTest : MonoBehaviour
{
    public List<Rigidbody> bodiesToMove;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            foreach (Rigidbody rigid in bodiesToMove)
            {
                rigid.isKinematic = false;
                rigid.AddExplosionForce(100, transform.position, 50, 0, ForceMode.Impulse);
            }
        }
    }
}

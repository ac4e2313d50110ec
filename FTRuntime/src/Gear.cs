/*
 * A gear in a gear train. RotateGear turns it by the driving gear's rotation speed, scaled by the
 * ratio of the driving gear's size to its own and reversed on every other gear in the chain (Invert
 * shifts that by one), then passes the rotation on to its ChildGears, the gears it meshes with.
 * Puzzles add and remove children as gears are placed and taken out.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gear : MonoBehaviour
{
    public List<Gear> ChildGears = new List<Gear>();

    public bool Invert;

    [SerializeField]
    private float myRelativeSize = 1;

    private Vector3 totalRotation;

    private void Awake()
    {
        totalRotation = transform.localEulerAngles;
    }

    /// <summary>
    /// rotation is in degrees per second; iteration is this gear's place in the chain and
    /// relativeSize the size of the gear driving it.
    /// </summary>
    public void RotateGear(Vector3 rotation, int iteration, float relativeSize = 1)
    {
        totalRotation += rotation * (relativeSize / myRelativeSize) * Time.deltaTime * (-(((iteration + (Invert ? 1 : 0)) % 2) * 2 - 1));
        transform.localEulerAngles = totalRotation;

        foreach (Gear child in ChildGears)
        {
            if (child) child.RotateGear(rotation, iteration + 1, myRelativeSize);
        }
    }
}

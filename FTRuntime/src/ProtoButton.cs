/*
 * Clicking toggles the button between pushed and released. Pushing moves it 0.01 along local -x
 * and doubles its colour, and releasing undoes both. Each click then asks ProtoPipe1 (when
 * isOutside is set) or ProtoPipe to re-check its cube, cylinder and triangle puzzles.
 */
using UnityEngine;

public class ProtoButton : MonoBehaviour
{
    public bool isPushed;
    public bool isOutside;

    private void OnMouseDown()
    {
        if (!isPushed)
        {
            SetPushed();
        }
        else if (isPushed)
        {
            ResetPush();
        }

        if (!isOutside)
        {
            ProtoPipe.instance.CheckCubePuzzle();
            ProtoPipe.instance.CheckCylinderPuzzle();
            ProtoPipe.instance.CheckTrianglePuzzle();
        }
        else
        {
            ProtoPipe1.instance.CheckCubePuzzle();
            ProtoPipe1.instance.CheckCylinderPuzzle();
            ProtoPipe1.instance.CheckTrianglePuzzle();
        }
    }

    public void SetPushed()
    {
        isPushed = true;
        transform.localPosition += new Vector3(-0.01f, 0, 0);
        gameObject.GetComponent<Renderer>().material.color *= 2;
    }

    public void ResetPush()
    {
        // The guard keeps an extra call on a released button from moving it or halving its colour
        // again.
        if (isPushed)
        {
            transform.localPosition += new Vector3(0.01f, 0, 0);
            gameObject.GetComponent<Renderer>().material.color /= 2;
            isPushed = false;
        }
    }
}

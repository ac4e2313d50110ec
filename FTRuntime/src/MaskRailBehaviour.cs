/*
 * Rail data: centre-rail flag and the rails a dragged mask may switch to.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaskRailBehaviour : MonoBehaviour
{
    public bool centreRail;
    public List<MaskRailBehaviour> neighbours;

    public bool occupiedtop;
    public bool occupiedcentre;
    public bool occupiedbottom;

}

// Stand-in for Volumetric Light Beam's beam (renderer): keeps what is set; draws nothing.
using UnityEngine;

namespace VLB
{
    [DisallowMultipleComponent]
    public class VolumetricLightBeam : MonoBehaviour
    {
        public Color color = Color.white;
        public float intensityGlobal = 1f;
    }
}

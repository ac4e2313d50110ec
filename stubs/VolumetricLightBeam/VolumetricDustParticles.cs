// Stand-in for Volumetric Light Beam's dust particles (renderer): a component to enable or disable.
using UnityEngine;

namespace VLB
{
    [DisallowMultipleComponent]
    public class VolumetricDustParticles : MonoBehaviour
    {
    }
}

// Stand-in for Beautify's URP volume component (renderer): keeps the parameters set on it.
using UnityEngine.Rendering;

namespace Beautify.Universal
{
    public class Beautify : VolumeComponent
    {
        public FloatParameter bloomThreshold = new FloatParameter(0.75f);
        public ClampedFloatParameter bloomIntensity = new ClampedFloatParameter(0f, 0f, 100f);
        public ClampedFloatParameter blurIntensity = new ClampedFloatParameter(0f, 0f, 16f);
    }
}

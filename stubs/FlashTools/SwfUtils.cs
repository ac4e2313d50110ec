// Stand-in for FlashTools' SwfUtils (renderer): the shader property ids the clips set.
using UnityEngine;

namespace FTRuntime.Internal
{
    public static class SwfUtils
    {
        public static readonly int MainTexShaderProp = Shader.PropertyToID("_MainTex");
        public static readonly int AlphaTexShaderProp = Shader.PropertyToID("_AlphaTex");
        public static readonly int ExternalAlphaShaderProp = Shader.PropertyToID("_ExternalAlpha");
        public static readonly int TintShaderProp = Shader.PropertyToID("_Tint");
    }
}

// Replacement for FlashTools' clip asset: baked sequences of frames (mesh and materials each) and
// the frame rate they play at; the host fills it as an imported asset would be.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClipAsset : ScriptableObject
    {
        [Serializable]
        public class Frame
        {
            public Material[] Materials = new Material[0];
            [SerializeField] Mesh _cachedMesh;

            public Mesh CachedMesh
            {
                get { return _cachedMesh; }
                set { _cachedMesh = value; }
            }
        }

        [Serializable]
        public class Sequence
        {
            public string Name = string.Empty;
            public List<Frame> Frames = new List<Frame>();
        }

        public Sprite Sprite;
        public float FrameRate = 24f;
        public List<Sequence> Sequences = new List<Sequence>();
    }
}

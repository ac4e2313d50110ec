// Replacement for FlashTools' clip component: holds the current sequence and frame of a clip asset
// and shows that frame's mesh, materials and tint on this object's renderer.
using System.Collections.Generic;
using FTRuntime.Internal;
using UnityEngine;

namespace FTRuntime
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SwfClip : MonoBehaviour
    {
        [SerializeField] SwfClipAsset _clip;
        [SerializeField] string _sequence = string.Empty;
        [SerializeField] int _currentFrame;
        [SerializeField] Color _tint = Color.white;

        public SwfClipAsset clip
        {
            get { return _clip; }
            set { _clip = value; _currentFrame = 0; UpdateFrame(); }
        }

        public int currentFrame
        {
            get { return _currentFrame; }
            set { _currentFrame = Mathf.Clamp(value, 0, Mathf.Max(0, frameCount - 1)); UpdateFrame(); }
        }

        public int frameCount
        {
            get
            {
                List<SwfClipAsset.Frame> frames = Frames;
                return frames != null ? frames.Count : 0;
            }
        }

        public float frameRate
        {
            get { return _clip ? _clip.FrameRate : 1f; }
        }

        public Color tint
        {
            get { return _tint; }
            set { _tint = value; UpdateFrame(); }
        }

        public void ToBeginFrame()
        {
            currentFrame = 0;
        }

        public void ToEndFrame()
        {
            currentFrame = frameCount - 1;
        }

        public bool ToPrevFrame()
        {
            if (_currentFrame <= 0) return false;
            currentFrame = _currentFrame - 1;
            return true;
        }

        public bool ToNextFrame()
        {
            if (_currentFrame >= frameCount - 1) return false;
            currentFrame = _currentFrame + 1;
            return true;
        }

        List<SwfClipAsset.Frame> Frames
        {
            get
            {
                if (!_clip || _clip.Sequences == null || _clip.Sequences.Count == 0) return null;
                foreach (SwfClipAsset.Sequence s in _clip.Sequences)
                    if (s != null && s.Name == _sequence) return s.Frames;
                return _clip.Sequences[0] != null ? _clip.Sequences[0].Frames : null;
            }
        }

        void Awake()
        {
            UpdateFrame();
        }

        void UpdateFrame()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            List<SwfClipAsset.Frame> frames = Frames;
            SwfClipAsset.Frame frame = frames != null && _currentFrame >= 0 && _currentFrame < frames.Count
                ? frames[_currentFrame] : null;
            if (filter) filter.sharedMesh = frame != null ? frame.CachedMesh : null;
            if (!meshRenderer) return;
            meshRenderer.sharedMaterials = frame != null && frame.Materials != null ? frame.Materials : new Material[0];

            MaterialPropertyBlock block = new MaterialPropertyBlock();
            meshRenderer.GetPropertyBlock(block);
            Sprite sprite = _clip ? _clip.Sprite : null;
            Texture2D texture = sprite && sprite.texture ? sprite.texture : Texture2D.whiteTexture;
            Texture2D alpha = sprite ? sprite.associatedAlphaSplitTexture : null;
            block.SetTexture(SwfUtils.MainTexShaderProp, texture);
            block.SetTexture(SwfUtils.AlphaTexShaderProp, alpha ? alpha : Texture2D.whiteTexture);
            block.SetFloat(SwfUtils.ExternalAlphaShaderProp, alpha ? 1f : 0f);
            block.SetColor(SwfUtils.TintShaderProp, _tint);
            meshRenderer.SetPropertyBlock(block);
        }
    }
}

/*
 * Shows one baked frame of a clip asset on this object's mesh and sets its texture, alpha and tint
 * through a material property block. LoadMesh is the entry point: it caches the filter and
 * renderer, then assigns the mesh and materials, then fills the property block. The other methods
 * rely on those cached components. The frame is always taken from the clip's first sequence.
 */
using System;
using System.Collections.Generic;
using FTRuntime.Internal;
using UnityEngine;
using UnityEngine.Serialization;

namespace FTRuntime
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    [DisallowMultipleComponent]
    public class MeshLoader : MonoBehaviour
    {
        [SerializeField] SwfClipAsset _clip;
        [SerializeField] int _frame;
        [SerializeField] Color _tint = Color.white;

        MeshFilter _meshFilter;
        MeshRenderer _meshRenderer;

        public SwfClipAsset Clip { get => _clip; set => _clip = value; }
        public int Frame { get => _frame; set => _frame = value; }

        public Color Tint { get => _tint; set => _tint = value; }

        public void LoadMesh()
        {
            _meshFilter = GetComponent<MeshFilter>();
            _meshRenderer = GetComponent<MeshRenderer>();
            SetMesh();
            SetMaterialPropertyBlock();
        }

        internal void SetMesh()
        {
            // The components are cached only by LoadMesh, so calling this before LoadMesh does
            // nothing.
            if (_meshFilter && _meshRenderer)
            {
                SwfClipAsset.Frame frame = GetCurrentBakedFrame(Frame);
                if (frame != null)
                {
                    _meshFilter.sharedMesh = frame.CachedMesh;
                    _meshRenderer.sharedMaterials = frame.Materials;
                }
                else
                {
                    // A missing clip or an out-of-range frame clears the renderer rather than
                    // leaving an earlier frame on it; with 10 frames, Frame -1 or 10 lands here.
                    _meshFilter.sharedMesh = null;
                    _meshRenderer.sharedMaterials = new Material[0];
                }
            }
        }

        SwfClipAsset.Frame GetCurrentBakedFrame(int frameindex)
        {
            List<SwfClipAsset.Frame> frames = Clip != null ? Clip.Sequences[0].Frames : null;

            return !(frames == null || Frame < 0 || Frame >= frames.Count) ? frames[Frame] : null;
        }

        void SetMaterialPropertyBlock()
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            // Reading the current block first keeps any properties already set on the renderer.
            _meshRenderer.GetPropertyBlock(block);
            if (!Clip) return;
            Sprite s = Clip.Sprite;
            Texture2D t = s && s.texture ? s.texture : Texture2D.whiteTexture;
            Texture2D alpha = s ? s.associatedAlphaSplitTexture : null;
            block.SetTexture(SwfUtils.MainTexShaderProp, t ? t : Texture2D.whiteTexture);
            // A split alpha texture is set with the external-alpha value 1; otherwise a white
            // texture and 0 are set, so no earlier alpha texture stays in the block.
            if (alpha)
            {
                block.SetTexture(SwfUtils.AlphaTexShaderProp, alpha);
                block.SetFloat(SwfUtils.ExternalAlphaShaderProp, 1f);
            }
            else
            {
                block.SetTexture(SwfUtils.AlphaTexShaderProp, Texture2D.whiteTexture);
                block.SetFloat(SwfUtils.ExternalAlphaShaderProp, 0f);
            }
            block.SetColor(SwfUtils.TintShaderProp, Tint);
            _meshRenderer.SetPropertyBlock(block);
        }
    }
}

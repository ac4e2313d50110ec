/*
 * An Image whose rendering material is a cached copy of the base material with the stencil
 * comparison set to NotEqual, so it draws where the stencil does not match instead of where it
 * does.
 */
using UnityEngine.UI;
using UnityEngine;

public class CutoutMaskUI : Image {

    private Material cutoutMaterial;
    private Material cutoutSource;

    public override Material materialForRendering {
        get {
            Material source = base.materialForRendering;
            // The copy is reused until the base material changes; then the old copy is destroyed
            // and a new one is built.
            if (cutoutMaterial != null && cutoutSource == source) return cutoutMaterial;
            if (cutoutMaterial != null) Destroy(cutoutMaterial);
            cutoutSource = source;
            Material m = new Material(source);
            m.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual); //6

            cutoutMaterial = m;
            return m;
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (cutoutMaterial != null) Destroy(cutoutMaterial);
    }
}

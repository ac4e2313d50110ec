using UnityEngine.UI;
using UnityEngine;

public class CutoutMaskUI : Image {

    private Material cutoutMaterial;
    private Material cutoutSource;

    public override Material materialForRendering {
        get {
            if (cutoutMaterial != null && cutoutSource == base.materialForRendering) return cutoutMaterial;
            if (cutoutMaterial != null) Destroy(cutoutMaterial);
            cutoutSource = base.materialForRendering;
            Material m = new Material(base.materialForRendering);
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

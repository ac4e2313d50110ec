using UnityEngine.UI;
using UnityEngine;

public class CutoutMaskUI : Image {

    public override Material materialForRendering {
        get {
            Material m = new Material(base.materialForRendering);
            m.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual); //6

            return m;
        }
    }
}

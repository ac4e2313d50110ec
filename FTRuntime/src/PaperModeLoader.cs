/*
 * At start, chooses the bee or butterfly shared material by GameTokenManager.instance.id: 0 gives
 * bee, and any other value gives butterfly. That material is written into one material slot of
 * each listed renderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaperModeLoader : MonoBehaviour
{
    [SerializeField] private Material paperMaterial;
    [SerializeField] private Texture baseMapBee, baseMapButterfly;

    [SerializeField] private Material sharedMaterialBee;
    [SerializeField] private Material sharedMaterialButterfly;

    [SerializeField] private Texture baseMapSharedBee, baseMapSharedButterfly;
    [SerializeField] private Texture emissionMapSharedBee, emissionSharedButterfly;

    [SerializeField] private List<Renderer> materialSwaps;
    private void Start()
    {
        if(GameTokenManager.instance.id == 0)
        {
            foreach(Renderer r in materialSwaps)
            {
                // Renderers whose name contains "Doll" or "Dia" get the material in slot 1 and so
                // need at least two materials. All others get it in slot 0.
                if(!r.name.Contains("Doll") && !r.name.Contains("Dia"))
                {
                    // Renderer.materials returns an array, so the change only takes effect once
                    // the edited array is assigned back.
                    Material[] currentMaterials = r.materials;
                    currentMaterials[0] = sharedMaterialBee;
                    r.materials = currentMaterials;
                }
                else
                {
                    Material[] currentMaterials = r.materials;
                    currentMaterials[1] = sharedMaterialBee;
                    r.materials = currentMaterials;
                }
            }
        } else
        {
            Debug.Log("Butterfly");
            foreach (Renderer r in materialSwaps)
            {
                if (!r.name.Contains("Doll") && !r.name.Contains("Dia"))
                {
                    Material[] currentMaterials = r.materials;
                    currentMaterials[0] = sharedMaterialButterfly;
                    r.materials = currentMaterials;
                }
                else
                {
                    Material[] currentMaterials = r.materials;
                    currentMaterials[1] = sharedMaterialButterfly;
                    r.materials = currentMaterials;
                }
            }
        }
    }
}

/*
 * Shows a spark animation when the referenced battery placement completes, and for fuses also
 * lights the battery's mesh.
 */
using DG.Tweening;
using UnityEngine;

public class BatterySparks : MonoBehaviour
{
    [SerializeField] private PlaceInteractable battery;
    [SerializeField] private bool isFuse;
    [SerializeField] private Material fuseLitMaterial;
    // Start is called before the first frame update
    void Start()
    {
        battery.onInteractableComplete += EnableSparks;
    }

    public void EnableSparks(bool onComplete, InteractableBase interactable = null)
    {
        GetComponent<Animator>().enabled = true;
        GetComponent<SpriteRenderer>().enabled = true;

        if (isFuse)
        {
            var s = DOTween.Sequence();
            s.AppendInterval(0.5f);

            // The lit material is swapped in at once; the sequence then waits 0.5 seconds and
            // fades the emission colour to white over 0.5 seconds.
            battery.GetComponent<MeshRenderer>().material = fuseLitMaterial;
            s.Append(battery.GetComponent<MeshRenderer>().material.DOColor(Color.white, "_EmissionColor", 0.5f));
        }
    }
}

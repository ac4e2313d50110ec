/*
 * At Start, shows the bee paintings when the GameTokenManager id is 0 and the butterfly paintings
 * for any other id, hiding the other set.
 */
using UnityEngine;

public class SwapPainting3B : MonoBehaviour
{
    [SerializeField] GameObject beePaintings;
    [SerializeField] GameObject butterflyPaintings;
    // Start is called before the first frame update
    void Start()
    {
        if(GameTokenManager.instance.id == 0)
        {
            beePaintings.SetActive(true);
            butterflyPaintings.SetActive(false);
        }
        else
        {
            beePaintings.SetActive(false);
            butterflyPaintings.SetActive(true);
        }
    }
}

using UnityEngine;

public class PanMaterial : MonoBehaviour
{
    Material lens;

    float currentPan = 0;

    // Start is called before the first frame update
    void Start()
    {
        lens = GetComponent<MeshRenderer>().materials[0];
    }

    // Update is called once per frame
    void Update()
    {
        lens.mainTextureOffset = new Vector2(currentPan, currentPan);
        currentPan += Time.deltaTime / 16;
    }
}

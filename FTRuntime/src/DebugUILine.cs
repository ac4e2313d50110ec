/*
 * On Start, spawns gridSizeX prefab lines spaced along x and gridSizeY lines spaced along y, all
 * parented to this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUILine : MonoBehaviour {

    public int gridSizeX = 5;
    public int gridSizeY = 5;
    public GameObject gridLinePrefab;

    private void Start() {
        GenerateGrid();
    }

    private void GenerateGrid() {
        for (int i = 0; i < gridSizeX; i++) {
            // This is integer division: for a 1920-pixel-wide screen and 5 lines the step is 384,
            // which places lines at -960, -576, -192, 192 and 576.
            float distFromMideX = (Screen.width / gridSizeX) * i;
            GameObject line = Instantiate(gridLinePrefab, transform);
            // Only the x-loop lines have their rotation reset, so the y-loop lines keep the
            // prefab's rotation.
            line.transform.localEulerAngles = new Vector3(0, 0, 0);
            line.GetComponent<RectTransform>().localPosition = new Vector2(-(Screen.width / 2) + (distFromMideX), line.GetComponent<RectTransform>().localPosition.y);
        }
        for (int i = 0; i < gridSizeY; i++) {
            float distFromMideY = (Screen.height / gridSizeY) * i;
            GameObject line = Instantiate(gridLinePrefab, transform);
            line.transform.localPosition = new Vector2( line.GetComponent<RectTransform>().localPosition.x, -(Screen.height / 2) + (distFromMideY));
        }
    }
}

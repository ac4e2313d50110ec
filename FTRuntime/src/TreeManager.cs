/*
 * Builds rows of UI tree images that fake depth and pushes them forward on request. Each tree's
 * depth is stored in its local y rotation as depth/1000. MoveTrees decodes it to move, scale and
 * brighten trees as if two steps closer, then AddTrees spawns a faint new back row. Sprites are
 * drawn from a copy list that empties before it refills, so every sprite appears once before any
 * repeats.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class TreeManager : MonoBehaviour
{

    [SerializeField] List<Sprite> TreeSprites;
    List<GameObject> trees = new List<GameObject>();
    List<Sprite> TreeSpritesCopy = new List<Sprite>();

    [SerializeField] GameObject treePrefab;

    // Start is called before the first frame update
    void Start()
    {
        // Depths run 14, 12, …, 2 on each side. SpawnTree makes (depth-2)/2 trees per call, so
        // 6+5+…+1 = 21 per side, and none at depth 2.
        for (int i = 14; i > 0; i-=2)
        {
            SpawnTree(new Vector3(1, 0, i));
            SpawnTree(new Vector3(-1, 0, i));
        }
    }

    void SpawnTree(Vector3 position, bool fade = false)
    {
        for (int i = 2; i < position.z; i+=2)
        {
            GameObject newTree = Instantiate(treePrefab, Vector3.zero, Quaternion.identity);
            newTree.transform.SetParent(transform, false);
            trees.Add(newTree);
            // Assigning a Vector3 to anchoredPosition drops z. Example: x=1, depth 14, i=2 gives
            // (4 − 9.33 + 4) * 50 ≈ −67 horizontally, plus a random ±20 vertical offset.
            newTree.GetComponent<RectTransform>().anchoredPosition = new Vector3(position.x * i * 2 - position.z / 1.5f * position.x + position.x * 4, Random.Range(-.4f, .4f), position.z) * 50;
            newTree.GetComponent<RectTransform>().localScale = Vector3.one * (1 - position.z / 50f) + Vector3.one * Random.Range(.2f, .3f) + Vector3.right * Random.Range(-.1f, .1f) + Vector3.up * Random.Range(.2f, .4f);
            // Depth is encoded as a tiny y rotation, e.g. 14 → 0.014 degrees, for MoveTrees to
            // read back.
            newTree.transform.localEulerAngles = new Vector3(0, position.z / 1000f, 0);
           
            // Refilling only when empty makes the copy a shuffle bag.
            if (TreeSpritesCopy.Count == 0)
            {
                TreeSpritesCopy = new List<Sprite>(TreeSprites);
            }

            Sprite newSprite = TreeSpritesCopy[Random.Range(0, TreeSpritesCopy.Count)];
            newTree.GetComponent<Image>().sprite = newSprite;
            TreeSpritesCopy.Remove(newSprite);
            if (fade)
            {
                // Back-row trees are half transparent with grey level depth/15.4 (≈0.91 at 14).
                // They move to first sibling so they draw behind existing trees.
                newTree.GetComponent<Image>().color = new Color(0f + (position.z / 15.4f), 0f + (position.z / 15.4f), 0f + (position.z / 15.4f), .45f);
                newTree.transform.SetAsFirstSibling();
            }
            else if (position.z < 12)
            {
                // Nearer trees are opaque and darker with less depth: depth 10 gives 0.72 grey.
                newTree.GetComponent<Image>().color = new Color(0f + (position.z / 13.8f), 0f + (position.z / 13.8f), 0f + (position.z / 13.8f), 1);
            }
            else if (position.z < 14)
            {
                newTree.GetComponent<Image>().color = new Color(0f + (position.z / 13.2f), 0f + (position.z / 13.2f), 0f + (position.z / 13.2f), 1);
            }
            else
            {
                newTree.GetComponent<Image>().color = new Color(0f + (position.z / 15.4f), 0f + (position.z / 15.4f), 0f + (position.z / 15.4f), .45f);
            }
        }
    }

    public void MoveTrees()
    {
        foreach (GameObject item in trees)
        {
            float angle = item.transform.localEulerAngles.y * 1000;
            // Unity reports a negative angle as near 360. A stored −0.002 reads about 359.998,
            // becomes ~359998 here, and is shifted back to about −2.
            if (angle > 250000f)
                angle = angle - 360000;
            // Pushes each tree outward on its own side by 10*(20 − depth), so depth 14 moves 60
            // units.
            item.GetComponent<RectTransform>().DOLocalMoveX(item.GetComponent<RectTransform>().localPosition.x + 10 * (20 - angle) * Mathf.Sign(item.GetComponent<RectTransform>().localPosition.x), 2f).SetEase(Ease.OutQuad);
            item.GetComponent<RectTransform>().DOScale(Vector3.one * (1 - ((angle - 4f) / 50f)) + Vector3.one * .2f, 2f).SetEase(Ease.OutQuad);
            item.GetComponent<Image>().DOColor(new Color((-.1f + angle / 15.4f), (-.1f + angle / 15.4f), (-.1f + angle / 15.4f), 1), 2f).SetEase(Ease.OutQuad);
            // Stored depth drops by 2, so the next call treats the tree as one step closer.
            item.transform.localEulerAngles = new Vector3(0, ((angle - 2f) / 1000f), 0);
        }
        // Each call adds 12 faded trees, 6 per side at depth 14.
        AddTrees();
    }

    void AddTrees()
    {
        SpawnTree(new Vector3(0.5f, 0, 14), true);
        SpawnTree(new Vector3(-0.5f, 0, 14), true);
    }

}

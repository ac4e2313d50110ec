/*
 * Prints items onto a scrolling paper strip. A print instantiates one printables prefab under the
 * text container and then, over a timer of 4.2, raises the paper texture's y offset by 0.175,
 * lowers the container by 165 units and shakes the printer. SpawnPrintable runs that motion
 * through the MovePaper coroutine, while SpawnPrintableInstant runs the same loop inside the call.
 * Both share isPrinting, so calls made during a print only enable the renderers. Both also share
 * the offset, tiling and child-enable flags, so each print continues where the last one stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrinterPaperBehaviour : MonoBehaviour
{
    [SerializeField]
    private Renderer paper;
    [SerializeField]
    private Renderer paperText;
    [SerializeField]
    private Texture tilingPaperTexture;
    [SerializeField]
    private Transform textContainer;
    [SerializeField]
    private Transform textSpawnPoint;
    [SerializeField]
    private float printSpeed = 1;
    /// <summary>
    /// Extra time added to the print timer on each pass: 0.02 normally, and 0.1 while the timer is
    /// between 0.6 and 0.9, which makes the paper move in coarser jumps during that stretch.
    /// </summary>
    private float printWait = 0.02f;

    private List<GameObject> spawnedPrintables = new List<GameObject>();

    [SerializeField]
    private List<GameObject> printables;

    [SerializeField]
    private Transform printer;
    private Vector3 printerBasePos;

    [SerializeField]
    private GameObject treePrint;

    private bool isPrinting;
    private bool didSetTilingPaper;
    private bool enabledChilds;

    int idVersion;
    void Start()
    {
        // Each print adds about 0.175 to the y offset, so starting from -0.9 the paper first
        // passes zero during the sixth print, which swaps in the tiling texture.
        paper.material.mainTextureOffset = new Vector2(0.02f, -0.9f);

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // An id of 1 from GameTokenManager replaces the first printable with the tree print;
        // without a manager, idVersion stays 0.
        if(idVersion == 1)
        {
            printables[0] = treePrint;
        }
    }

    public void SpawnPrintableInstant(int index)
    {
        if (!paper.enabled)
        {
            paper.enabled = true;
            paperText.enabled = true;
        }
        if (!isPrinting)
        {
            isPrinting = true;

            // Removing the oldest entry before adding a new one keeps the list at no more than 16
            // printables.
            if (spawnedPrintables.Count > 15)
            {
                Destroy(spawnedPrintables[0]);
                spawnedPrintables.RemoveAt(0);
            }

            GameObject newPrintable = Instantiate(printables[index], textSpawnPoint);

            // Setting parent keeps the world position of the spawn point while moving the object
            // under the scrolling container.
            newPrintable.transform.parent = textContainer;
            spawnedPrintables.Add(newPrintable);

            // With 0.175 steps, the offset first passes -0.33 at the fifth print. From then on,
            // new printables show their linked child, and the first such print also shows it on
            // all earlier ones still in the list.
            if (paper.material.mainTextureOffset.y > -0.33f)
            {
                newPrintable.transform.GetComponent<LinkedChild>().childToEnable.SetActive(true);

                if (!enabledChilds)
                {
                    enabledChilds = true;
                    foreach (GameObject obj in spawnedPrintables)
                    {
                        obj.transform.GetComponent<LinkedChild>().childToEnable.SetActive(true);
                    }
                }
            }
            
            float timer = 0;
            float currentOffset = paper.material.mainTextureOffset.y;
            float targetOffset = currentOffset + 0.175f;
            Vector3 curPos = textContainer.position;
            Vector3 targetPos = textContainer.position - new Vector3(0, 165, 0);
            
            printerBasePos = printer.transform.localPosition;
            // The animator is switched off so the random shake can set localPosition, and it stays
            // off after the print.
            printer.GetComponent<Animator>().enabled = false;

            // Runs entirely inside this call without yielding, so deltaTime stays fixed. With a
            // deltaTime of 0.016 and a printSpeed of 1, each pass adds about 0.036 to the timer.
            while (timer < 4.2f)
            {
                Vector3 k = printerBasePos + UnityEngine.Random.insideUnitSphere * 0.001f/2;
                printer.transform.localPosition = k;

                // The last Lerp uses a timer just below 4.2, so the offset ends slightly short of
                // the target and the next print starts from there.
                paper.material.mainTextureOffset = new Vector2(0.02f, Mathf.Lerp(currentOffset, targetOffset, timer / 4.2f));
                
                if (paper.material.mainTextureOffset.y > 0 && !didSetTilingPaper)
                {
                    didSetTilingPaper = true;
                    paper.material.mainTexture = tilingPaperTexture;
                }
                 
                textContainer.position = Vector3.Lerp(curPos, targetPos, timer / 4.2f);
                timer += Time.deltaTime * printSpeed;


                if (timer < 0.6f || timer > 0.9f)
                {
                    printWait = 0.02f;
                }
                else
                {
                    printWait = 0.1f;
                }

                timer += printWait;
            }
            
            // The vertical scale grows with the offset, for example to 1.15 at an offset of 0.15.
            if(didSetTilingPaper)
                paper.material.mainTextureScale = new Vector2(1.85f, 1f + paper.material.mainTextureOffset.y);
           
            printer.transform.localPosition = printerBasePos;
            
            isPrinting = false;
        }
    }

    public void SpawnPrintable(int index)
    {
        if (!paper.enabled)
        {
            paper.enabled = true;
            paperText.enabled = true;
        }
        if (!isPrinting)
        {
            isPrinting = true;

            if (spawnedPrintables.Count > 15)
            {
                Destroy(spawnedPrintables[0]);
                spawnedPrintables.RemoveAt(0);
            }

            GameObject newPrintable = Instantiate(printables[index], textSpawnPoint);

            newPrintable.transform.parent = textContainer;
            spawnedPrintables.Add(newPrintable);

            if (paper.material.mainTextureOffset.y > -0.33f)
            {
                newPrintable.transform.GetComponent<LinkedChild>().childToEnable.SetActive(true);

                if (!enabledChilds)
                {
                    enabledChilds = true;
                    foreach (GameObject obj in spawnedPrintables)
                    {
                        obj.transform.GetComponent<LinkedChild>().childToEnable.SetActive(true);
                    }
                }
            }
            // The paper and container then move over several frames while isPrinting blocks
            // further prints.
            StartCoroutine(MovePaper());
        }
    }

    IEnumerator MovePaper()
    {
        float timer = 0;
        float currentOffset = paper.material.mainTextureOffset.y;
        float targetOffset = currentOffset + 0.175f;
        Vector3 curPos = textContainer.position;
        Vector3 targetPos = textContainer.position - new Vector3(0, 165, 0);
        printerBasePos = printer.transform.localPosition;
        printer.GetComponent<Animator>().enabled = false;

        while (timer < 4.2f)
        {
            Vector3 k = printerBasePos + UnityEngine.Random.insideUnitSphere * 0.001f / 2;
            printer.transform.localPosition = k;

            paper.material.mainTextureOffset = new Vector2(0.02f, Mathf.Lerp(currentOffset, targetOffset, timer / 4.2f));

            if (paper.material.mainTextureOffset.y > 0 && !didSetTilingPaper)
            {
                didSetTilingPaper = true;
                paper.material.mainTexture = tilingPaperTexture;
            }

            textContainer.position = Vector3.Lerp(curPos, targetPos, timer / 4.2f);
            timer += Time.deltaTime * printSpeed;

            if (timer < 0.6f || timer > 0.9f)
            {
                printWait = 0.02f;
            }
            else
            {
                printWait = 0.1f;
            }

            timer += printWait;

            // Each pass waits printWait seconds and also adds it to the timer, so the 0.6 to 0.9
            // stretch advances in 0.1-second jumps.
            yield return new WaitForSeconds(printWait);
        }

        if (didSetTilingPaper)
            paper.material.mainTextureScale = new Vector2(1.85f, 1f + paper.material.mainTextureOffset.y);

        printer.transform.localPosition = printerBasePos;

        isPrinting = false;
    }
}

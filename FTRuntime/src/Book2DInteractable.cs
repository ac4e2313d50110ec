/*
 * Lets the player turn the book's pages by dragging sideways: each drag scrubs a paused page-turn
 * animation through frames 0 to 49, and reaching frame 49 moves pageIndex by one, mirrors the book
 * and finishes the turn from the other side. Interact picks the direction from which side of the
 * screen was pressed, activates the neighbouring page and sets the edge sprites and sorting
 * layers. Update drives the animation, lets a released page fall back to frame 0 and then settles
 * by hiding the page that is no longer in view. StopInteraction and the closed and
 * canInteractAgain flags block any new drag until that settle step has run.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Book2DInteractable : DragInteractable
{
    /// <summary>
    /// Static access to the last instance that ran Awake.
    /// </summary>
    public static Book2DInteractable instance;
    [SerializeField]
    Animator clip;
    /// <summary>
    /// Pose of the turn animation, 0 to 49: at 0 the current page's scaled child has full width,
    /// and at 49 it is squeezed to zero width.
    /// </summary>
    int frameNumber = 0;
    public bool canInteractAgain = true;
    /// <summary>
    /// True keeps the unmirrored startScale and scales child 0 of the current page; false mirrors
    /// the book on x and scales child 1.
    /// </summary>
    bool isRight = true;
    Vector3 startScale;
    /// <summary>
    /// True while the page rests at frame 0; false from an accepted press until the released page
    /// has dropped back to frame 0.
    /// </summary>
    bool closed = true;
    /// <summary>
    /// Fall rate after release; it grows by 0.25 each Update, and only its whole part is taken off
    /// frameNumber.
    /// </summary>
    float dropSpeed = 0.2f;
    [SerializeField]
    List<GameObject> pages = new List<GameObject>();
    [SerializeField]
    Transform pageParent;
    int pageIndex = 0;

    [SerializeField]
    Transform scaleMask;

    /// <summary>
    /// Interact gives startPage and endPage the same pageIndex, so pageIndex == endPage at the
    /// settle step means the drag ended on the page it started from.
    /// </summary>
    int startPage;
    int endPage;

    [SerializeField]
    GameObject mask;

    [SerializeField]
    PickUpInteractable pencil;

    AudioSource myAudio;

    [SerializeField]
    GameObject leftPage;
    [SerializeField]
    GameObject rightPage;
    /// <summary>
    /// Frame at the start of this Update, compared with the new frame to set the audio volume.
    /// </summary>
    int lastFrame;

    [SerializeField]
    SpriteRenderer bookRenderer;
    [SerializeField]
    SpriteRenderer bookRendererMedium;

    [SerializeField]
    Sprite leftEmpty;
    [SerializeField]
    Sprite noEmpty;
    [SerializeField]
    Sprite rightEmpty;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // At speed 0 the animator never advances by itself; Update poses it directly at normalized
        // time frameNumber / 49.
        clip.speed = 0;

        base.Start();
        // Interact builds the mirrored scale from this value rather than the current one, so
        // mirroring always starts from the original orientation.
        startScale = transform.localScale;
       

    }

    protected override void Update()
    {
        base.Update();
        lastFrame = frameNumber;
        if (IsInteracting)
        {

            if (isRight && pageIndex != pages.Count - 1)
            {
                // Dragging left advances the turn: delta x as a fraction of screen width, times
                // 500. A leftward move of 2% of the width adds 10 frames, and int truncation
                // ignores moves under 0.2%.
                frameNumber = Mathf.Clamp(frameNumber + (int)(-(InputProcessor.instance.GetDeltaPosition().x / Screen.width * 500)), 0, 49);
                // Frame 49 is the midpoint: the next page becomes current, the two pages swap
                // sorting layers, child 0 of the old page is hidden, and the mirrored book plays
                // the rest of the turn from 48 down.
                if (frameNumber == 49)
                {
                    pageIndex += 1;
                    foreach (MeshRenderer r in pages[pageIndex].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                    {
                        r.sortingLayerName = "Default";
                    }
                    foreach (SpriteRenderer r in pages[pageIndex].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.sortingLayerName = "Layer 1";
                    }
                    foreach (MeshRenderer r in pages[pageIndex - 1].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                    {
                        r.sortingLayerName = "Layer 1";
                    }
                    foreach (SpriteRenderer r in pages[pageIndex - 1].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.sortingLayerName = "Default";
                    }
                    pages[pageIndex - 1].transform.GetChild(0).gameObject.SetActive(false);
                    isRight = false;
                    transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
                    // Set to 48 rather than 49 because 49 plus a zero delta would meet the
                    // mirrored branch's threshold on the next frame and turn the page straight
                    // back.
                    frameNumber = 48;



                }
            }

            else
            {

                if (pageIndex != 0)
                {
                    // On the mirrored side, dragging right raises the frame, so a leftward drag
                    // that continues after a forward flip lowers it toward 0 and finishes the
                    // turn.
                    frameNumber = Mathf.Clamp(frameNumber + (int)(InputProcessor.instance.GetDeltaPosition().x / Screen.width * 500), 0, 49);
                    // Reaching 49 here turns back one page: layers swap, child 0 of the new
                    // current page is shown again, and child 1 of the page left behind is
                    // collapsed to zero scale.
                    if (frameNumber == 49)
                    {

                        pageIndex -= 1;
                        foreach (MeshRenderer r in pages[pageIndex].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                        {
                            r.sortingLayerName = "Layer 1";
                        }
                        foreach (SpriteRenderer r in pages[pageIndex].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                        {
                            r.sortingLayerName = "Layer 1";
                        }
                        foreach (SpriteRenderer r in pages[pageIndex + 1].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                        {
                            r.sortingLayerName = "Default";
                        }
                        foreach (MeshRenderer r in pages[pageIndex + 1].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                        {
                            r.sortingLayerName = "Default";
                        }

                        pages[pageIndex].transform.GetChild(0).gameObject.SetActive(true);
                        pages[pageIndex + 1].transform.GetChild(1).localScale = Vector3.zero;
                        isRight = true;
                        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
                        frameNumber = 48;

                    }

                }

            }

            clip.Play(0, -1, frameNumber / 49f);

        }
        else if (!closed)
        {
            // The page falls back faster and faster: starting from 0.2, the whole part of
            // dropSpeed is 0 for three updates, then 1 for four, then 2, and so on.
            dropSpeed += 0.25f;
            frameNumber = Mathf.Clamp(frameNumber - (int)dropSpeed, 0, 49);
            clip.Play(0, -1, frameNumber / 49f);
        }
        // Runs once per drag, when the released page reaches frame 0: it allows dragging again,
        // hides the mask and deactivates the neighbour left active.
        if (frameNumber == 0 && !closed && !IsInteracting)
        {

            Debug.Log("pageIndex: " + pageIndex.ToString());
            Debug.Log("endPage: " + endPage.ToString());
            canInteractAgain = true;
            closed = true;
            mask.SetActive(false);

            dropSpeed = 0;
            // No net page change, so startPage gets its sorting layers back and the neighbour that
            // Interact activated is hidden again.
            if (pageIndex == endPage)
            {
                foreach (SpriteRenderer r in pages[startPage].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                {
                    r.sortingLayerName = "Layer 1";
                }
                pages[startPage].transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Layer 1";
                if (isRight)
                {
                    if (pageIndex != pages.Count)
                    {
                        pages[startPage + 1].SetActive(false);
                    }

                }
                else
                {
                    if (pageIndex != 0)
                    {
                        pages[startPage - 1].SetActive(false);
                    }

                }
            }

            else if (isRight)
            {
                // The page changed and the book ended unmirrored, which means the last turn went
                // back a page, so the former current page at pageIndex + 1 is hidden; the else
                // branch hides pageIndex - 1 after a forward turn.
                if (pageIndex != pages.Count)
                {
                    foreach (SpriteRenderer r in pages[pageIndex].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.sortingLayerName = "Layer 1";
                    }
                    pages[pageIndex + 1].SetActive(false);

                }

            }
            else
            {
                if (pageIndex != 0)
                {


                    Debug.Log("Right: " + pageIndex.ToString());
                    foreach (SpriteRenderer r in pages[pageIndex].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.sortingLayerName = "Layer 1";
                    }
                    pages[pageIndex - 1].SetActive(false);

                }
            }
        }
        // Fades the current page's sprites by their world x-scale: alpha is 1 at 0.05 and above,
        // 0.025 gives 0.5, and a negative scale clamps to 0.
        foreach (SpriteRenderer r in pages[pageIndex].GetComponentsInChildren<SpriteRenderer>())
        {
            r.color = new Color(1, 1, 1, Mathf.Clamp01(r.transform.lossyScale.x * 20));
        }
        foreach (TMP_Text t in pages[pageIndex].GetComponentsInChildren<TMP_Text>())
        {
            // Text uses the same rule but stops at half opacity.
            t.alpha = Mathf.Clamp01(t.transform.lossyScale.x * 20) * 0.5f;
        }
        if (myAudio)
        {
            // Eases the volume toward a target set by how far the frame moved this update,
            // reaching full at 5 frames; a 2-frame move aims at 0.4, and the gap closes at rate 8
            // per second.
            myAudio.volume +=  (Mathf.Clamp01(Mathf.Abs(lastFrame - frameNumber) / 5f) - myAudio.volume) * Time.deltaTime * 8;
        }

        // Squeezes the current page's active child and the mask together to width 1 - frameNumber
        // / 49; on the mirrored side the mask takes the negative of that width.
        if (isRight)
        {
            pages[pageIndex].transform.GetChild(0).localScale = new Vector3(1 - (frameNumber / 49f), 1, 1);
            scaleMask.localScale = new Vector3(1 - (frameNumber / 49f), 1, 1);
        }
        else
        {
            pages[pageIndex].transform.GetChild(1).localScale = new Vector3(1 - (frameNumber / 49f), 1, 1);
            scaleMask.localScale = new Vector3(-(1 - (frameNumber / 49f)), 1, 1);
        }
        if (isRight)
        {
            // Set every frame to a fixed local position whose x sign follows the side.
            transform.localPosition = new Vector3(-0.008f, 0.074f, 0);
        }
        else
        {
            transform.localPosition = new Vector3(0.008f, 0.074f, 0);
        }
       
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // Refuses the press when CameraRaycast reports anything at that point, while a previous
        // turn is still settling, on a left-side press (under 44% of the width) on the first page,
        // or on a right-side press on the last page; clearing IsInteracting stops Update from
        // scrubbing.
        if (CameraRaycast.instance.CheckPlacable(position).Length != 0 || !canInteractAgain || (position.x < Screen.width * 0.44f && pageIndex == 0) || (position.x >= Screen.width * 0.44f && pageIndex == pages.Count- 1))
        {
            IsInteracting = false;
            return;
        }
        if (myAudio)
        {
            myInteractAudio.Play(myAudio);
        }
        
        mask.SetActive(true);
        canInteractAgain = false;
        closed = false;
        // Nothing in this method changes pageIndex, so endPage below gets the same value.
        startPage = pageIndex;

        // A left press turns back; the edge sprite and page objects depend on what remains on each
        // side, so from pageIndex 1 the turn reveals page 0 and the left side shows empty.
        if (position.x < Screen.width * 0.44f)
        {
            if(pageIndex == pages.Count - 2)
            {
                rightPage.SetActive(true);
                bookRenderer.sprite = noEmpty;
                bookRendererMedium.sprite = noEmpty;
            }
            if (pageIndex < 2)
            {
                bookRenderer.sprite = leftEmpty;
                bookRendererMedium.sprite = leftEmpty;
                leftPage.SetActive(false);
            }
            else
            {
                leftPage.SetActive(true);
                bookRenderer.sprite = noEmpty;
                bookRendererMedium.sprite = noEmpty;
            }
            if (pageIndex != 0)
            {
                pages[pageIndex -1].SetActive(true);
                foreach (MeshRenderer r in pages[startPage].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                {
                    r.sortingLayerName = "Layer 1";
                }
                foreach (SpriteRenderer r in pages[pageIndex - 1].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                {
                    r.sortingLayerName = "Default";
                }
                foreach (MeshRenderer r in pages[startPage - 1].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                {
                    r.sortingLayerName = "Default";
                }

                isRight = false;
                transform.localScale = Vector3.Scale(startScale, new Vector3(-1, 1, 1));
            }
            
     
        }
        else
        {
            if (pageIndex == 1)
            {
                leftPage.SetActive(true);
                bookRenderer.sprite = noEmpty;
                bookRendererMedium.sprite = noEmpty;
            }
            // A right press turns forward; with 6 pages only pageIndex 4 passes this test, because
            // a press on page 5 was refused above, and the turn then reveals the last page, so the
            // right edge shows empty.
            if (pageIndex > pages.Count-3)
            {
                bookRenderer.sprite = rightEmpty;
                rightPage.SetActive(false);
                bookRendererMedium.sprite = rightEmpty;
            }
            else
            {
                rightPage.SetActive(true);
                bookRenderer.sprite = noEmpty;
                bookRendererMedium.sprite = noEmpty;
            }

            // Activates the next page beneath the one being turned and swaps sorting layers so the
            // two draw in different layers.
            if (pageIndex != pages.Count -1)
            {
                pages[pageIndex + 1].SetActive(true);
                if (pageIndex > 0)
                {
                    foreach (SpriteRenderer r in pages[pageIndex - 1].transform.GetChild(1).GetChild(0).GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.sortingLayerName = "Default";
                    }
                }
                foreach (MeshRenderer r in pages[startPage + 1].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                {
                    r.sortingLayerName = "Default";
                }
                foreach (MeshRenderer r in pages[startPage].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>())
                {
                    r.sortingLayerName = "Layer 1";
                }

                isRight = true;
                transform.localScale = startScale;
            }
        }
        endPage = pageIndex;
    }

    protected override void StopInteraction(Vector2 position)
    {
        if (myAudio)
        {
            myAudio.Stop();

        }


        base.StopInteraction(position);
        // Resets the fall rate for the drop that Update plays after release.
        dropSpeed = 0.2f;
        // A page that is still mid-turn keeps dragging blocked until the settle step at frame 0.
        if (!closed)
        {
            canInteractAgain = false;
        }
 
    }
}

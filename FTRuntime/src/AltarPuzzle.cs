/*
 * Controls the central altar. The first placement slides the two main doors apart and wakes the
 * crow puzzle. Each later placement opens the second compartment, a displace completion opens the
 * first, and OpenThirdDoor opens the third. The doors list is read in pairs: 0 and 3 for the first
 * compartment, 1 and 4 for the second, 2 and 5 for the third, so it needs at least six entries.
 * Game id 1 swaps in the other code sprite and the green gems. Picking up the bottle also picks up
 * the swab, and while the first compartment is closed a small part follows the slider on
 * interactables[1].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AltarPuzzle : PuzzleBase
{
    bool opened = false;

    [SerializeField]
    private Transform leftDoor;

    [SerializeField]
    private Transform rightDoor;

    [SerializeField]
    private List<GameObject> doors;

    [SerializeField]
    private List<GameObject> otherDoors;

    [SerializeField]
    private List<GameObject> otherDoorsNew;

    [SerializeField]
    private Transform displaceOther;

    //First Door
    [SerializeField]
    private List<GameObject> doordown1;

    [SerializeField]
    private List<GameObject> doordown2;

    [SerializeField]
    private List<GameObject> doordown3;

    [SerializeField]
    private AudioEvent doorOpens;

    [SerializeField]
    private AudioEvent hatchOpens;

    AudioSource myAudio;

    [SerializeField]
    private PickUpInteractable bottle;

    [SerializeField]
    private PickUpInteractable swab;

    //Code
    [SerializeField]
    private SpriteRenderer codeRenderer;

    [SerializeField]
    private SpriteRenderer codeRendererSmall;

    [SerializeField]
    private Sprite altCode;

    /// <summary>
    /// Read from GameTokenManager when it exists and left at 0 otherwise. Only the value 1 changes
    /// the look.
    /// </summary>
    int idVersion = 0;

    int count = 0;

    //Gems
    [SerializeField]
    GameObject redGem, greenGem;

    [SerializeField]
    GameObject redGemSmall, greenGemSmall;

    /// <summary>
    /// The resting local position of displaceOther. The slider offset in Update and the final
    /// offset in OpenFirstAltarDoor are both added to it.
    /// </summary>
    Vector3 startSmall;

    bool playAudio;

    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void Start()
    {
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if(idVersion == 1)
        {
            codeRenderer.sprite = altCode;
            codeRendererSmall.sprite = altCode;

            redGem.SetActive(false);
            redGemSmall.SetActive(false);
            greenGem.SetActive(true);
            greenGemSmall.SetActive(true);
        }

        base.Start();
        myAudio = GetComponent<AudioSource>();

        bottle.onInteractableComplete += PickedUpBottle;

        startSmall = displaceOther.transform.localPosition;
    }

    private void LoadStep1()
    {
        // Restores the opened state. If the left door is right of -4.45, both doors are moved
        // straight to their final place. For example, left at -3.45 gives a shift of 1, so left
        // goes to -4.45 and right moves 1 to the right.
        opened = true;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;

        foreach(GameObject obj in otherDoors)
        {
            obj.SetActive(false);
        }
        foreach (GameObject obj in otherDoorsNew)
        {
            obj.SetActive(true);
        }

        if (leftDoor.transform.localPosition.x > -4.45f)
        {
            float shift = leftDoor.transform.localPosition.x + 4.45f;
            leftDoor.transform.localPosition -= Vector3.right * shift;
            rightDoor.transform.localPosition += Vector3.right * shift;
        }
    }

    void Update()
    {
        if (doors[0].activeSelf && opened)
        {
            // Moves the small part up by (1 - slider value) × 0.237829. A value of 1 leaves it at
            // rest, and 0 raises it fully. This stops once doors[0] is hidden.
            displaceOther.transform.localPosition = startSmall + (1 - ((DisplaceInteractable)interactables[1]).GetCurrentValue()) * 0.237829f * Vector3.up;
        }
    }

    /// <summary>
    /// The bottle parameter is the interactable that completed, so the handler is removed from that
    /// same object.
    /// </summary>
    void PickedUpBottle(bool selected, InteractableBase bottle)
    {
        swab.PickUp();
        bottle.onInteractableComplete -= PickedUpBottle;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // This check comes before the one that sets opened. That way the first placement only
        // opens the main doors; in the reverse order it would also open the second compartment.
        if (opened && interactable is PlaceInteractable)
        {
            OpenSecondAltarDoor();
            hatchOpens.Play(myAudio, 0);
        }

        // The first placement saves step 1 and then starts the door slide.
        if (!opened && interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
            FindObjectOfType<CrowPuzzle>().Activate();

            opened = true;
            StartCoroutine(OpenDoor());
            doorOpens.Play(myAudio, 0);
        }

        if(interactable is DisplaceInteractable)
        {
            hatchOpens.Play(myAudio, 0);
            OpenFirstAltarDoor();
        }
    }

    public void OpenFirstAltarDoor()
    {
        foreach (GameObject obj in doordown1)
        {
            obj.SetActive(true);
        }

        Vector3 originalDoorPosition = doordown1[0].transform.localScale;

        // Squashes the door to 80% of its height and bounces it back to full size over 0.5 s.
        // Hiding doors[0] also stops Update from moving the small part.
        doordown1[0].transform.localScale = new Vector3(originalDoorPosition.x, originalDoorPosition.y * 0.8f, originalDoorPosition.z);
        doordown1[0].transform.DOScale(originalDoorPosition, 0.5f).SetEase(Ease.OutBounce);
        hatchOpens.Play(myAudio, 0);

        doors[0].SetActive(false);
        doors[3].SetActive(false);

        // Sets the small part to its fully raised offset, which is where Update would put it with
        // a slider value of 0.
        displaceOther.transform.localPosition = startSmall + Vector3.up * 0.237829f;
    }

    public void OpenSecondAltarDoor()
    {
        foreach (GameObject obj in doordown2)
        {
            obj.SetActive(true);
        }

        Vector3 originalDoorPosition = doordown2[0].transform.localScale;

        doordown2[0].transform.localScale = new Vector3(originalDoorPosition.x, originalDoorPosition.y * 0.8f, originalDoorPosition.z);
        doordown2[0].transform.DOScale(originalDoorPosition, 0.5f).SetEase(Ease.OutBounce);

        doors[1].SetActive(false);
        doors[4].SetActive(false);
    }

    IEnumerator OpenDoor()
    {
        foreach (GameObject obj in otherDoors)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in otherDoorsNew)
        {
            obj.SetActive(true);
        }

        // Moves each door 0.5 units per second after each frame's yield until the left one passes
        // -4.45, so 2 units of travel take about 4 s. The last step can go past -4.45 by up to one
        // frame's movement.
        while (leftDoor.transform.localPosition.x > -4.45f)
        {
            yield return null;
            leftDoor.transform.localPosition -= Vector3.right * Time.deltaTime / 2f;
            rightDoor.transform.localPosition += Vector3.right * Time.deltaTime / 2f;
        }
    }

    /// <summary>
    /// By default the opening is put off until the next camera view change, and then WaitABit plays
    /// it after 0.2 s with sound. Passing false opens the door right away with no sound.
    /// </summary>
    public void OpenThirdDoor(bool playAudio = true)
    {
        if (playAudio)
        {
            this.playAudio = playAudio;

            CameraManager2D.instance.onViewChanged += ChangedView;

            return;
        }

        foreach (GameObject obj in doordown3)
        {
            obj.SetActive(true);
        }

        Vector3 originalDoorPosition = doordown3[0].transform.localScale;

        doordown3[0].transform.localScale = new Vector3(originalDoorPosition.x, originalDoorPosition.y * 0.8f, originalDoorPosition.z);
        doordown3[0].transform.DOScale(originalDoorPosition, 0.5f).SetEase(Ease.OutBounce);

        doors[2].SetActive(false);
        doors[5].SetActive(false);
    }

    void ChangedView(Camera2DView view)
    {
        // Unsubscribes first, so only the first view change after the call opens the door.
        CameraManager2D.instance.onViewChanged -= ChangedView;

        StartCoroutine(WaitABit());
    }

    IEnumerator WaitABit()
    {
        yield return new WaitForSeconds(0.2f);

        if (playAudio)
        {
            hatchOpens.Play(myAudio, 0);
        }

        foreach (GameObject obj in doordown3)
        {
            obj.SetActive(true);
        }

        Vector3 originalDoorPosition = doordown3[0].transform.localScale;

        doordown3[0].transform.localScale = new Vector3(originalDoorPosition.x, originalDoorPosition.y * 0.8f, originalDoorPosition.z);
        doordown3[0].transform.DOScale(originalDoorPosition, 0.5f).SetEase(Ease.OutBounce);

        doors[2].SetActive(false);
        doors[5].SetActive(false);
    }
}

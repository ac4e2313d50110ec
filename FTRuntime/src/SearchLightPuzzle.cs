/*
 * Drives the telescope puzzle through its steps. Placing the part makes step 1, which enables the
 * rotatable part and parents the placed object to it. Completing the rotate makes step 2, which
 * plays the reveal and unlocks the zoomed view. In that view each snapped position of the
 * search-light handle picks an entry from rotations, with x as camera distance and y and z as
 * Euler angles, and Update eases the parent and camera toward it. Initialize replays the step
 * loaders so that saved progress restores the same objects without sounds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class SearchLightPuzzle : PuzzleBase
{
    public static SearchLightPuzzle instance;

    [SerializeField]
    List<Vector3> rotations = new List<Vector3>();

    int index;
    Vector3 targetRotation;
    Vector3 currentRotation;

    /// <summary>
    /// Camera distance that Update eases cameraObject's local x toward; it is replaced from
    /// rotations[index].x whenever a new position is chosen.
    /// </summary>
    float targetDistance = 10.58f;

    [SerializeField]
    private Volume volume;
    [SerializeField]
    GameObject mainSpotlight;
    DepthOfField comp;

    [SerializeField]
    SpriteRenderer E; //Astral Projection Object.

    [SerializeField]
    List<Sprite> sprites;
    [SerializeField]
    SpriteRenderer renderer;

    //Animation for the telescope to fire up.
    [SerializeField]
    Animator telescopeAnimator;

    [SerializeField]
    Transform cameraObject;

    #region Booleans
    private bool active;
    private bool end;
    private bool endActivated;
    #endregion

    [SerializeField]
    CameraNode zoomedNode;
    [SerializeField]
    CameraNode moreZoomedNode;

    int pretaCount;

    int amountChanged;
    bool grabbedTable;
    bool anim1Done, anim2Done, anim3Done, anim4Done, anim3DoneDone;

    int lastIndex;

    AudioSource myAudio;
    [SerializeField]
    SimpleAudioEvent revealTelescope;

    [SerializeField]
    GameObject telescopeCam;

    [SerializeField]
    SimpleAudioEvent capSound;

    int idVersion;
    [SerializeField]
    Material altMaterial;

    void Awake()
    {
        instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Runs loaders 0 to CurrentPuzzleStep-1 in order. Step 2 needs step 1's parenting and
        // subscriptions first, so a saved step of 2 calls LoadStep1 and then LoadStep2.
        for(int i = 0; i < CurrentPuzzleStep;i++)
        {
            puzzleStepMethods[i]();
        }
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();
        // Without a GameTokenManager, idVersion stays 0 and the default material is kept.
        if (GameTokenManager.instance != null)
            idVersion = GameTokenManager.instance.id;

        if(idVersion == 1)
        {
            interactables[0].GetComponent<MeshRenderer>().material = altMaterial;
        }

        // The index in this list matches the step number minus one, so Initialize can replay it by
        // count.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);

        // rotations must hold at least four entries, because handle indexes run from 0 to 3 and
        // index 3 is the starting view.
        targetRotation = new Vector3(0, rotations[3].y, rotations[3].z);
    }

    /// <summary>
    /// Restores the state that completing the PlaceInteractable produces, and also makes the placed
    /// object's meshes visible.
    /// </summary>
    void LoadStep1()
    {
        interactables[2].enabled = true;
        interactables[2].onInteractableComplete += InteractableCompleted;
        interactables[1].GetComponent<MeshRenderer>().enabled = true;
        interactables[1].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
        interactables[1].transform.parent = interactables[2].transform;
        interactables[1].enabled = false;
    }

    /// <summary>
    /// Restores the state that completing the RotateInteractable produces, with no sounds and a
    /// faster animation speed.
    /// </summary>
    void LoadStep2()
    {
        interactables[2].enabled = false;
        interactables[2].onInteractableComplete -= InteractableCompleted;

        telescopeAnimator.enabled = true;
        // Four times normal speed, so the 8-second wait in WaitForAnimation covers more of the
        // clip.
        telescopeAnimator.speed = 4;

        telescopeCam.SetActive(true);

        moreZoomedNode.onNodeSelected += NodeSelectedCS;

        StartCoroutine(WaitForAnimation());
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Dispatch by the completed interactable's type: the rotate part finishes step 2, the
        // place part finishes step 1, and anything else is treated as the search-light handle.
        if(interactable is RotateInteractable)
        {
            // The cap sound plays on the rotated object's own AudioSource, so that object needs
            // one.
            capSound.Play(interactable.GetComponent<AudioSource>(), 0.0f);

            CurrentPuzzleStep = 2;

            revealTelescope.Play(myAudio, 0.0f);
            telescopeAnimator.enabled = true;
            WoodCreakSound.instance.StartWoodSound();
            StartCoroutine(WaitForAnimation());
            CameraManager3D.instance.SetCameraNode(zoomedNode, false, false, false);
            telescopeCam.SetActive(true);
            moreZoomedNode.onNodeSelected += NodeSelectedCS;
            // This call expects a PrinterCodeBehaviour in the scene.
            FindObjectOfType<PrinterCodeBehaviour>().EndReady();
        }
        else if(interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
            Debug.Log(interactables[1].name);
            interactables[2].enabled = true;
            interactables[2].onInteractableComplete += InteractableCompleted;
            interactables[1].transform.parent = interactables[2].transform;
        }
        else
        {
            // Handle moves only steer the light while the camera sits at moreZoomedNode, and never
            // after End has run.
            if (CameraManager3D.instance.currentNode == moreZoomedNode)
            {
                if (end == true)
                    return;
                // The cast assumes any other interactable that reports here is a
                // SearchLightRotateInteractable; currentIndex is its snapped quarter turn from 0
                // to 3.
                index = ((SearchLightRotateInteractable)interactable).currentIndex;

                if(index != lastIndex)
                {
                    // Counts only real changes of position, so releasing the handle in the same
                    // quarter does not add to the count; NodeSelectedCS reads this count.
                    amountChanged += 1;
                }
                targetRotation = new Vector3(0, rotations[index].y, rotations[index].z);
                targetDistance = rotations[index].x;

                // Moving to position 3 from 2 or 0 has a 65% chance of playing the coffin
                // animation, and plays it at most once.
                if(index == 3)
                {
                    if(lastIndex == 2 || lastIndex == 0)
                    {
                        if(anim1Done == false)
                        {
                            if(Random.Range(0.0f, 1.0f) < 0.65f)
                            {
                                CorruptedSoulAnims.instance.ClimbDownCoffin();
                                anim1Done = true;
                            }

                        }
                    }
                }
                // Moving from position 1 to 2 has the same 65% chance, also once, for the
                // chess-to-clock walk.
                if (lastIndex == 1 && index == 2)
                {
                    if(anim2Done == false)
                    {
                        if(Random.Range(0.0f, 1.0f) < 0.65f)
                        {
                            CorruptedSoulAnims.instance.WalkChessToClock();
                            anim2Done = true;
                        }

                    }

                }

                lastIndex = index;
            }
        } 
    }

    IEnumerator WaitForAnimation()
    {
        // Waits out the unfold animation, then stops the animator so that the script's own
        // rotation is not overridden.
        yield return new WaitForSeconds(8);
        cameraNodes[0].gameObject.SetActive(true);
        telescopeAnimator.enabled = false;

        //Move telescope to the correct spot.

        index = 3;
        // Resets to view 3 and snaps the camera distance so that the telescope starts from the
        // same known view.
        targetRotation = new Vector3(0, rotations[3].y, rotations[3].z);
        transform.parent.DOLocalRotate(currentRotation, 0.1f);

        targetDistance = rotations[3].x;
        cameraObject.transform.localPosition = new Vector3(rotations[3].x, 0, 0);
    }

    public void Update()
    {
        // Eases by 1.5 per second: at 60 fps each frame covers about 2.5% of the remaining angle;
        // the camera x below eases at 2 per second.
        currentRotation += (targetRotation - currentRotation) * Time.deltaTime * 1.5f;
        cameraObject.transform.localPosition += (new Vector3(targetDistance - cameraObject.transform.localPosition.x, 0, 0)) * Time.deltaTime * 2.0f;
        transform.parent.localEulerAngles = currentRotation;
    }

    private void NodeSelected(bool selected, CameraNode node)
    {
        // Expects the volume profile to hold a DepthOfField override; when the node is selected
        // the blur radius drops to 0 and the main spotlight turns off.
        volume.profile.TryGet(out comp);

        if (selected)
        {
            comp.gaussianMaxRadius.value = 0.0f;
            mainSpotlight.SetActive(false);
        }
        else
        {
            comp.gaussianMaxRadius.value = 1.5f;
            mainSpotlight.SetActive(true);
        }
    }

    private void NodeSelectedCS(bool selected, CameraNode node)
    {
        // After more than three position changes, meaning at least four, leaving the node once
        // fades the figure out, shakes the camera and later starts the walk-by; the flags keep
        // this to one time.
        if (!selected && amountChanged > 3 && !grabbedTable && anim4Done == false)
        {
            CorruptedSoulAnims.instance.FadeOutCS();
            anim4Done = true;
            grabbedTable = true;
            StartCoroutine(DelayCSWalk());
            CameraShake.instance.TraumaOverTime(0.6f, 0.3f, 6);
        }

        // interactables[0] takes input only while the node is selected; leaving the node
        // unsubscribes before disabling it.
        if (selected)
        {
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;

        }
        else
        {
            interactables[0].onInteractableComplete -= InteractableCompleted;
            interactables[0].enabled = false;
        }

    }

    IEnumerator DelayCSWalk()
    {
        // The figure stays hidden for 2.5 seconds before it reappears for the walk.
        yield return new WaitForSeconds(2.5f);
        CorruptedSoulAnims.instance.FadeInCS();
        CorruptedSoulAnims.instance.CloseWalkBy();
    }

    IEnumerator FadeRenderer(int index)
    {
        float timer = 0.0f;
        Color startColor = Color.white;
        Color targetColor = Color.black;

        Vector3 startPos = renderer.transform.localPosition;
        // Slides along the remaining rotation direction with y flipped, to match screen space.
        Vector3 direction = new Vector3(Vector3.Normalize(targetRotation - currentRotation).x, - Vector3.Normalize(targetRotation - currentRotation).y, 0);

        // Fades to black over 0.2 s while sliding 0.1 out, swaps the sprite, pauses 0.1 s, then
        // fades back in while sliding from the opposite side to the start position.
        while (timer < 0.2f)
        {
            renderer.color = Color.Lerp(startColor, targetColor, timer / 0.2f);
            renderer.transform.localPosition = Vector3.Lerp(startPos, startPos + direction * 0.1f, timer / 0.2f);
            yield return null;
            timer += Time.deltaTime;
        }

        renderer.sprite = sprites[index];
        timer = 0.0f;
        yield return new WaitForSeconds(0.1f);

        while (timer < 0.2f)
        {
            renderer.color = Color.Lerp(targetColor, startColor, timer / 0.2f);
            renderer.transform.localPosition = Vector3.Lerp(startPos - direction * 0.1f, startPos, timer / 0.2f);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    public void End()
    {
        // Stops handle moves from steering the light and removes both zoom nodes.
        end = true;
        zoomedNode.gameObject.SetActive(false);
        moreZoomedNode.gameObject.SetActive(false);
    }

    public void ReverseTelescope()
    {
        // The animator is enabled again first, because WaitForAnimation turns it off.
        telescopeAnimator.enabled = true;
        telescopeAnimator.SetTrigger("FoldTelescope");   
    }

}

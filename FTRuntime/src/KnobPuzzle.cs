/*
 * Runs a boombox puzzle: a button opens a cassette holder, placing the cassette arms a play
 * button, and playing it starts music, shakes the camera and frees a screwdriver pickup.
 * InteractableCompleted is the single handler for every interactable and tells them apart by index
 * or type, so the order of the interactables list matters. Progress is stored in CurrentPuzzleStep
 * (1 cassette placed, 2 music played, 3 screwdriver taken), and Initialize replays the LoadStep
 * methods up to that step to rebuild the scene. The flags playerOpen, cassettePlaced and completed
 * gate which branch may run.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;

public class KnobPuzzle : PuzzleBase
{
    bool completed = false;
    [SerializeField]
    GameObject text;
    [SerializeField]
    GameObject door;
    [SerializeField]
    GameObject screwDriver;
    [SerializeField]
    GameObject mug;
    bool cassettePlaced = false;
    [SerializeField]
    GameObject cassetteHolder;
    [SerializeField]
    Renderer onLight;
    [SerializeField]
    Material onMaterial;
    [SerializeField]
    SimpleAudioEvent audioEvent;
    [SerializeField]
    AnimationCurve ejectCurve;
    AudioSource myAudio;
    Coroutine shake = null;
    Coroutine flicker = null;
    float rotation;
    /// <summary>
    /// Time of the last cassette placement; it stays 0 until a cassette is placed in this session.
    /// </summary>
    float placedTime;
    public Volume postFXVolume;

    public AnimationCurve distortionCurve;

    Vector3 positionCube;
    /// <summary>
    /// True while the holder is open, from the open tween until DelayClose finishes.
    /// </summary>
    bool playerOpen;
    [SerializeField]
    AudioEvent closeCassette;
    [SerializeField]
    AudioEvent openCassette;
    [SerializeField]
    AudioEvent screwDriverEvent;

    [SerializeField]
    AudioSource speaker;

    [SerializeField]
    AudioClip disco;
    [SerializeField]
    AudioClip normal;


    protected override void Start()
    {
        // Index i holds the loader for step i + 1, which is the mapping Initialize relies on.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

        base.Start();
        myAudio = GetComponent<AudioSource>();
    }


    public override void Initialize()
    {
        base.Initialize();
        // Replays every step already reached; a saved step of 2 runs LoadStep1 and then LoadStep2.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }    }


    void LoadStep1()
    {
        // Shows the cassette mesh in the holder and starts the blinking light, because the music
        // has not been played yet.
        interactables[0].GetComponent<MeshRenderer>().enabled = true;
        cassettePlaced = true;
        if (cassettePlaced && !completed && flicker == null)
        {
            flicker = StartCoroutine(BlinkLight());
        }
    }

    void LoadStep2()
    {
        // Setting completed ends a running BlinkLight loop at its next check.
        completed = true;
        onLight.material = onMaterial;
        onLight.material.EnableKeyword("_EMISSION");
        mug.GetComponent<Animator>().enabled = true;
        // Speed 100 makes the mug animation reach its end state almost at once.
        mug.GetComponent<Animator>().speed = 100;
        // At step 3 the screwdriver has already been taken, so it is not enabled again here.
        if (CurrentPuzzleStep < 3)
        {
            screwDriver.GetComponent<PickUpInteractable>().enabled = true;
            screwDriver.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
        }
        text.SetActive(true);
    }

    void LoadStep3()
    {
        // Hides the taken screwdriver and its first child instead of destroying them.
        screwDriver.GetComponent<PickUpInteractable>().enabled = false;
        screwDriver.GetComponent<MeshRenderer>().enabled = false;
        screwDriver.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // A placement cancels a pending close, since the name-based StopCoroutine reaches only
        // DelayClose runs that were started by name at the close branch.
        if (interactable is PlaceInteractable)
        {
            if (playerOpen)
            {
                StopCoroutine("DelayClose");
            }
            CurrentPuzzleStep = 1;
            cassettePlaced = true;
            placedTime = Time.timeSinceLevelLoad;
        }
        // Opening is allowed only with no cassette inside and the holder closed, and it is the
        // only place the placement interactable is enabled and subscribed.
        if (interactable == interactables[2] && !cassettePlaced && !playerOpen)
        {
            openCassette.Play(myAudio);

            playerOpen = true;
            StartCoroutine(ToggleEjectDoor(true));
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
        }
        if (interactable == interactables[3] && playerOpen)
        {
            // A close request within 0.1 s of a placement is ignored; a placedTime of 0 means
            // nothing has been placed yet, so the close goes ahead.
            if (placedTime == 0 || Time.timeSinceLevelLoad - placedTime > 0.1f)
            {
                StartCoroutine("DelayClose");
            }
        }
        // Playing requires a placed cassette and a closed holder, and runs at most once because it
        // sets completed.
        if (interactable == interactables[1] && cassettePlaced && !completed && !playerOpen)
        {
            
            CurrentPuzzleStep = 2;

            completed = true;
            if (flicker != null)
            {
                StopCoroutine(flicker);
            }
            onLight.material.EnableKeyword("_EMISSION");
            onLight.material = onMaterial;
            StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(disco,0f,true,true,1f));
            GetComponent<Animator>().enabled = true;
            text.SetActive(true);
            // The camera shake waits until the player selects another camera node; the handler
            // removes itself so the shake runs once.
            CameraManager3D.instance.currentNode.onNodeSelected += DeselectBoomboxNode;
        }

        if (interactable is PickUpInteractable)
        {

            CurrentPuzzleStep = 3;
        }
    }


    /// <summary>
    /// Closes after 0.2 s, removes the placement handler, and starts blinking if a cassette is
    /// inside and no blink is running.
    /// </summary>
    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(0.2f);
        closeCassette.Play(myAudio);
        StartCoroutine(ToggleEjectDoor(false));
        playerOpen = false;
        interactables[0].enabled = false;
        interactables[0].onInteractableComplete -= InteractableCompleted;
        if (flicker == null && cassettePlaced)
        {
            flicker = StartCoroutine(BlinkLight());
        }
    }

    /// <summary>
    /// Toggles emission every 0.35 s, a 0.7 s cycle, and leaves it on once completed.
    /// </summary>
    IEnumerator BlinkLight()
    {
        while (!completed)
        {
            onLight.material.EnableKeyword("_EMISSION");
            yield return new WaitForSeconds(0.35f);
            onLight.material.DisableKeyword("_EMISSION");
            yield return new WaitForSeconds(0.35f);
        }
        onLight.material.EnableKeyword("_EMISSION");

    }



    private void DeselectBoomboxNode(bool selected, CameraNode node)
    {
        StartCoroutine(StartShake());
        CameraManager3D.instance.currentNode.onNodeSelected -= DeselectBoomboxNode;
    }



    /// <summary>
    /// Opening tilts the holder to -35 degrees on z and closing returns it to 0; the timer grows by
    /// 4 × deltaTime, so the swing takes about 0.25 s.
    /// </summary>
    IEnumerator ToggleEjectDoor(bool open)
    {

        float timer = 0;
        float curRot = cassetteHolder.transform.localEulerAngles.z;
        float targetRot = -35;
        if(!open)
        {
            targetRot = 0;
        }
        while (timer < 1)
        {
            rotation = Mathf.LerpAngle(curRot, targetRot, ejectCurve.Evaluate(timer));


            cassetteHolder.transform.localEulerAngles = new Vector3(0, 0, rotation);
            timer += 4 * Time.deltaTime;
            yield return new WaitForSeconds(0.01f);
        }
        rotation = Mathf.LerpAngle(curRot, targetRot, ejectCurve.Evaluate(1));
        cassetteHolder.transform.localEulerAngles = new Vector3(0, 0, rotation);
    }

    IEnumerator PlayAudio()
    {
        audioEvent.Play(myAudio);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(PlayAudio());
    }

    public void PlayScrewdriverSound()
    {
        screwDriverEvent.Play(myAudio);
    }

    /// <summary>
    /// Waits 1.5 s, then shakes three times 0.8 s apart and starts the mug on the second shake; 0.8
    /// s later interaction returns and the screwdriver is enabled, about 4.7 s after the call.
    /// </summary>
    IEnumerator StartShake()
    {
        yield return new WaitForSeconds(1.5f);
        for(int i = 0; i < 3; i++)
        {
            var seq = DOTween.Sequence();

            seq.Append(CameraManager3D.instance.transform.GetChild(0).DOShakePosition(
            0.5f, new Vector3(0, 0.02f, 0), 10, 90, false
            ).SetEase(Ease.InBounce));

            seq.Join(CameraManager3D.instance.transform.GetChild(0).DOShakeRotation(
                0.5f, new Vector3(3, 0, 3), 10
            ).SetEase(Ease.InBounce));


            if(i == 1)
            {
                mug.GetComponent<Animator>().enabled = true;
            }
            yield return new WaitForSeconds(0.8f);
        }
        yield return new WaitForSeconds(0.3f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);
        yield return new WaitForSeconds(0.5f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, false);
        screwDriver.GetComponent<PickUpInteractable>().enabled = true;
        screwDriver.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
    }

    public void SetNormalMusic()
    {
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(normal, 2f, true, true, 0f));
        // Stops this object's Animator and changes the music with a 2 s argument.
        GetComponent<Animator>().enabled = false;

    }

    IEnumerator makeAudio3D()
    {
        float timer = 0;
        while(timer < 1)
        {
            myAudio.spatialBlend = timer;
            timer += Time.deltaTime;
            yield return null;
        }
    }
}

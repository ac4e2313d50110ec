/*
 * Handles a two-step puzzle. Completing the placement enables and listens to the rotation
 * interactable, which is step 1. Completing the rotation unlocks a peekhole, lights a
 * stained-glass door, and lowers the door and platform along a curve before showing text, which is
 * step 2. CurrentPuzzleStep records progress. Initialize replays the loader for every step already
 * reached, so the scene matches that progress. A token id of 1 swaps in the alternate code sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToothPuzzle : PuzzleBase
{
    [SerializeField] private Transform door;
    [SerializeField] private Transform platform;
    [SerializeField] private GameObject text;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private SimpleAudioEvent dropDoor;
    [SerializeField] private SpriteRenderer codeRenderer;
    [SerializeField] private Sprite altCode;

    private AudioSource myAudio;

    private int idVersion = 0;
    
    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        base.Start();

        // Without a GameTokenManager instance, version 0 is kept.
        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if(idVersion == 1)
        {
            codeRenderer.sprite = altCode;
        }

        // Index i holds the loader for step i+1, and Initialize reads the list in that order.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
    }

    public override void Initialize()
    {
        base.Initialize();

        // For example, CurrentPuzzleStep 2 runs LoadStep1 then LoadStep2, while 0 runs nothing.
        for(int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        interactables[1].enabled = false;
        foreach (Renderer rend in ((PlaceInteractable)interactables[1]).RenderersToEnable) rend.enabled = true;
        // At step 2 the rotation is already done, so it is neither enabled nor listened to.
        if (CurrentPuzzleStep < 2)
        {
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
        }
    }

    private void LoadStep2()
    {
        // Sets the door's local y straight to 0.285, the same end point OpenDoor reaches, with no
        // animation.
        door.transform.localPosition -= Vector3.up * (door.transform.localPosition.y - 0.285f);
        StainedGlassPuzzle.instance.LightDoor(0);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
            CurrentPuzzleStep = 1;
        }
        if (interactable is RotateInteractable)
        {
            FindObjectOfType<PeekholeUnlockPuzzle>().Peekhole2Unlocked();
            StainedGlassPuzzle.instance.LightDoor(0);
            StartCoroutine(OpenDoor());
            CurrentPuzzleStep = 2;
        }
    }

    private IEnumerator OpenDoor()
    {
        float timer = 0;
        Vector3 startPosition = door.transform.localPosition;
        Vector3 startPositionPlatform = platform.transform.localPosition;

        dropDoor.Play(myAudio);
        while(timer < 1)
        {
            // Each object moves from its start y toward its target y (door 0.285, platform 0.325),
            // scaled by the curve value. With a curve ending at 1, it reaches the target.
            door.transform.localPosition = startPosition - Vector3.up * (startPosition.y- 0.285f) * curve.Evaluate(timer);
            platform.transform.localPosition = startPositionPlatform - Vector3.up * (startPositionPlatform.y - 0.325f) * curve.Evaluate(timer);

            timer += Time.deltaTime;
            yield return null;
        }
        // Only the door is snapped to its end height after the loop.
        door.transform.localPosition = startPosition - Vector3.up * (startPosition.y - 0.285f) * 1;
        text.SetActive(true);
    }
}

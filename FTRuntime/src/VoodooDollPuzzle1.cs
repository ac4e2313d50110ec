/*
 * Runs a seven-step puzzle on top of PuzzleBase, with CurrentPuzzleStep as its progress. In live
 * play the step advances through the public calls (steps 1, 2 and 4), through the completion
 * handler, which picks 3, 5 or 6 by the completed interactable's type, and through the gem's
 * pickup (step 7). Each advance switches on the next objects and hooks InteractableCompleted to
 * them. Initialize replays LoadStep1 up to the saved step to rebuild that state, so it needs the
 * list that Start fills. Both paths enable, subscribe and unsubscribe interactables[0] and [1]
 * from PuzzleBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoodooDollPuzzle1 : PuzzleBase
{

    [SerializeField]
    private GameObject VoodooDollHanging;

    [SerializeField]
    private GameObject VoodooDollFallen;

    [SerializeField]
    private GameObject hook;

    [SerializeField]
    private CameraNode voodooFallenNode;

    [SerializeField]
    private GameObject voodooNode;

    [SerializeField]
    private GameObject telescopeNode;

    [SerializeField]
    private VoodooImpulse impulse;

    [SerializeField]
    private ShakeNeedle voodooNeedleInteractable;

    [SerializeField]
    private PickUpInteractable gem;

    protected override void Start()
    {
        base.Start();
        // Index i holds the loader for step i + 1, so a saved step of 3 replays LoadStep1 to
        // LoadStep3; any value above 7 would run past the list.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);

    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PickUpInteractable)
        {
            // The match is by type, not by object; in this class only the hook's pickup is wired
            // here, while the gem reports through GemPickedUp.
            CurrentPuzzleStep = 3;
        }

        if(interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 5;
            // Step 5 turns the needle back on and starts listening to interactables[1].
            voodooNeedleInteractable.enabled = true;
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
        }

        if (interactable is ButtonInteractable)
        {
            if (AchievementManager.instance != null)
                AchievementManager.instance.Level23DAchievement2();

            // Step 6 unhooks interactables[1] and disables both interactables, so neither can
            // complete again, and then waits for the gem.
            CurrentPuzzleStep = 6;
            impulse.ExplodeVoodoo();
            voodooNeedleInteractable.enabled = false;
            interactables[1].onInteractableComplete -= InteractableCompleted;
            interactables[0].enabled = false;
            interactables[1].enabled = false;
            gem.onInteractableComplete += GemPickedUp;

        }
    }

    void GemPickedUp(bool selected, InteractableBase gem)
    {
        CurrentPuzzleStep = 7;
    }

    public override void Initialize()
    {
        base.Initialize();

        // A step of 0 runs nothing; the loaders run in order, so later ones can undo what earlier
        // ones set.
        for(int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }

    }

    void LoadStep1()
    {
        VoodooDollHanging.GetComponent<Animator>().enabled = true;

        // The guards pick out the latest step reached, and only that step hooks the pending
        // listeners. With a saved step of 4, LoadStep1 here skips voodooNode, and LoadStep4 hooks
        // interactables[0].
        if(CurrentPuzzleStep < 2)
        {
            voodooNode.SetActive(true);
        }

    }

    void LoadStep2()
    {
        // This uses the first VoodooImpulse found in the scene, not the impulse field.
        FindObjectOfType<VoodooImpulse>().Complete(true);
        voodooFallenNode.gameObject.SetActive(true);
        telescopeNode.SetActive(true);

        if (CurrentPuzzleStep < 3)
        {
            hook.GetComponent<PickUpInteractable>().enabled = true;
            hook.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
        }

    }

    void LoadStep3()
    {
        // Hides the taken hook and shrinks its collider to zero, so it can't be hit again.
        hook.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        hook.transform.GetChild(1).gameObject.SetActive(false);
        hook.transform.GetChild(2).GetComponent<Renderer>().enabled = false;
        hook.GetComponent<MeshRenderer>().enabled = false;
        hook.GetComponent<PickUpInteractable>().enabled = false;
        hook.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        hook.GetComponent<BoxCollider>().size = Vector3.zero;

        // Only an exact 3 hooks interactables[0] here; from step 4 on, LoadStep4 does this instead
        // while the step is under 5.
        if (CurrentPuzzleStep == 3)
        {
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
            interactables[0].GetComponent<Collider>().enabled = true;
        }
    }

    void LoadStep4()
    {
        voodooNeedleInteractable.enabled = true;

        if(CurrentPuzzleStep < 5)
        {
            interactables[0].enabled = true;
            interactables[0].onInteractableComplete += InteractableCompleted;
            interactables[0].GetComponent<Collider>().enabled = true;

        }
    }

    void LoadStep5()
    {
        // This subscription is always added, and for a saved step of 6 or 7 LoadStep6 removes it
        // again, so the order of the loaders matters.
        interactables[1].transform.GetComponent<MeshRenderer>().enabled = true;
        interactables[1].transform.parent.transform.GetComponent<MeshRenderer>().enabled = true;
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
    }

    void LoadStep6()
    {
        // On replay the model is swapped after 2 s, instead of ExplodeVoodoo being called as the
        // live button press does.
        StartCoroutine(DelaySwap());
        voodooNeedleInteractable.enabled = false;
        interactables[1].onInteractableComplete -= InteractableCompleted;
        interactables[0].enabled = false;
        interactables[1].enabled = false;
        gem.onInteractableComplete += GemPickedUp;
    }

    IEnumerator DelaySwap()
    {
        yield return new WaitForSeconds(2);
        impulse.SwapModel();
        interactables[0].GetComponent<Collider>().enabled = false;
    }

    void LoadStep7()
    {
        gem.enabled = false;
        gem.GetComponent<MeshRenderer>().enabled = false;
        gem.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

    public void VoodooDollActivated()
    {

        // Only raises the step, so a repeat call after further progress doesn't move it back.
        if(CurrentPuzzleStep < 1)
            CurrentPuzzleStep = 1;

        VoodooDollHanging.GetComponent<Animator>().enabled = true;
        voodooNode.SetActive(true);
    }

    public void VoodooDollHasFallen()
    {
        if (CurrentPuzzleStep < 2)
            CurrentPuzzleStep = 2;

        voodooFallenNode.gameObject.SetActive(true);
        telescopeNode.SetActive(true);
        hook.GetComponent<PickUpInteractable>().enabled = true;
        hook.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted; 
    }

    public void EnableNeedle()
    {
        // Sets 4 outright, even if the step is already past it.
        CurrentPuzzleStep = 4;
        voodooNeedleInteractable.enabled = true;
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
        interactables[0].GetComponent<Collider>().enabled = true;
    }
       

}

/*
 * Runs a theater prop in stages. Completing the placement starts listening to the second
 * interactable. Completing the rotation swings the door open. Once the door is open, any turn of
 * the gear closes it and resumes the Animator partway through. StopAnim pauses the Animator only
 * once, and DoneAnim shows the bee and enables the hook pickup. The opened and gearDone flags
 * connect the opening coroutine, the Update check and the closing coroutine.
 */
using System.Collections;
using UnityEngine;

public class TheaterPuzzle : PuzzleBase
{
    [SerializeField] private Transform door;
    [SerializeField] private Transform gear;
    [SerializeField] private PickUpInteractable hook;
    [SerializeField] private GameObject bee;

    private bool opened;
    private bool gearDone;
    private bool stoppedOnce;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (interactable is PlaceInteractable)
        {
            interactables[1].onInteractableComplete += InteractableCompleted;
        }
        if (interactable is RotateBackTheaterInteractable)
        {
            GetComponent<Animator>().enabled = true;
        }
        if (interactable is RotateInteractable)
        {
            StartCoroutine(OpenTheater());
        }
    }

    private void Update()
    {
        // The gear check waits until the door has fully opened. gearDone makes this fire only
        // once.
        if (opened == true && gear.localEulerAngles != Vector3.zero && gearDone == false)
        {
            gearDone = true;
            StartCoroutine(CloseTheater());
        }
    }

    private IEnumerator OpenTheater()
    {
        float rotation = 0;
        // At 120 degrees per second the door reaches 150 in about 1.25 seconds. The final frame
        // can overshoot slightly.
        while(rotation < 150)
        {
            rotation += Time.deltaTime * 120;
            door.localEulerAngles = new Vector3(0, -rotation, 0);
            yield return null;
        }
        opened = true;
    }

    public void StopAnim()
    {
        // Only the first call disables the Animator, so it is not paused again after CloseTheater
        // re-enables it.
        if (stoppedOnce == false)
        {
            GetComponent<Animator>().enabled = false;
            stoppedOnce = true;
        }
    }

    public void DoneAnim()
    {
        bee.SetActive(true);
        hook.enabled = true;
    }

    private IEnumerator CloseTheater()
    {
        float rotation = -150;
        while (rotation < 0)
        {
            rotation += Time.deltaTime * 120;
            door.localEulerAngles = new Vector3(0, rotation, 0);
            yield return null;
        }
        // Snaps to exactly closed, because the last loop step may pass zero.
        door.localEulerAngles = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(0.15f);
        GetComponent<Animator>().enabled = true;
        // Resumes the OpenTheater state at 75% of its normalized time instead of from the start.
        GetComponent<Animator>().Play("OpenTheater", 0, 0.75f);
    }
}

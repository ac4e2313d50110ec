/*
 * Runs a painting whose panels flip through sets of three objects. In each set, element 1 is the
 * flap that rotates, element 2 is the top part that swaps once the flap passes 90 degrees, and
 * element 0 is the bottom part that swaps past 270 degrees. Start gathers six sets into a fixed
 * cycle. Initialize flips from the empty set into that cycle, then each tap flips to the next set
 * and reports through CompleteInteractable. FlipObject clears active while it runs, and a tap
 * during a flip makes the running flip jump to its end before the next one starts. Complete locks
 * taps and plays an end sequence that lights the current set and flips it to the hint objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PaintingFlipInteractable : InteractableBase
{
    /// <summary>
    /// Source set for the first flip of Initialize and of the fast end sequence; like every set
    /// passed to FlipObject, only indices 0 to 2 are read.
    /// </summary>
    [SerializeField] private List<GameObject> emptyFlipObjects;

    [SerializeField] private List<GameObject> personFlipObjects;
    [SerializeField] private List<GameObject> houseFlipObjects;
    [SerializeField] private List<GameObject> butterflyFlipObjects;
    [SerializeField] private List<GameObject> dollFlipObjects;
    [SerializeField] private List<GameObject> cubeFlipObjects;
    [SerializeField] private List<GameObject> crowFlipObjects;
    /// <summary>
    /// Filled in Start; CurrentIndex indexes it and wraps modulo its count of six.
    /// </summary>
    private List<List<GameObject>> allFlipObjects = new List<List<GameObject>>();
    /// <summary>
    /// Target of the final flip in endFlip; entry 1 also serves as the rotating piece of the slow
    /// end flip, and each entry with a FlickerEmission starts flickering afterward.
    /// </summary>
    [SerializeField] private List<GameObject> hintObjects;
    [SerializeField] private List<GameObject> transitionSolutionToEmpty;
    /// <summary>
    /// Set only for flips started by a tap; FlipObject resets it to null when it ends, so non-null
    /// means a tap flip is still running.
    /// </summary>
    private Coroutine flipSequence;
    /// <summary>
    /// Index of the set currently shown, always kept within 0..5 by the modulo on each advance.
    /// </summary>
    public int CurrentIndex;
    /// <summary>
    /// Tap gate: false while any FlipObject runs and until Initialize has finished.
    /// </summary>
    private bool active;
    /// <summary>
    /// Counts every FlipObject call; slow Initialize adds 100 per earlier flip to its base speed of
    /// 600, capped at 400 extra, so after 3 flips the target speed is 900.
    /// </summary>
    private int flipcount;
    /// <summary>
    /// Steps Initialize advances past the person set; with 2 and CurrentIndex starting at 0, the
    /// painting ends on index 2.
    /// </summary>
    [SerializeField] private int startIndex = 2;
    [SerializeField] private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent mechanicNormal;
    [SerializeField] private SimpleAudioEvent mechanicSpecial;
    [SerializeField] private AudioSource mechanicAudio;
    
    /// <summary>
    /// In slow Initialize, demo mode runs only startIndex steps; otherwise one extra full cycle of
    /// six runs first, ending on the same index.
    /// </summary>
    [SerializeField] private bool demoMode;
    /// <summary>
    /// Set by fast flips and by a tap during a running flip; the running FlipObject sees it on its
    /// next loop pass, jumps to the end state and clears it.
    /// </summary>
    private bool finishQuick;
    protected override void Start()
    {
        base.Start();
        // The order of these adds sets the cycle a player steps through.
        allFlipObjects.Add(personFlipObjects);
        allFlipObjects.Add(houseFlipObjects);
        allFlipObjects.Add(butterflyFlipObjects);
        allFlipObjects.Add(dollFlipObjects);
        allFlipObjects.Add(cubeFlipObjects);
        allFlipObjects.Add(crowFlipObjects);
        // Replaces any inspector-assigned source with this object's own AudioSource.
        myAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Meant to be yielded by the caller. In fast mode each flip sets finishQuick, so it completes
    /// on its first loop pass without waiting a frame and plays no audio.
    /// </summary>
    public IEnumerator Initialize(bool fastMode = false)
    {
        if (fastMode)
        {
            // The person set is index 0 of allFlipObjects, so CurrentIndex is not advanced after
            // this flip.
            yield return StartCoroutine(FlipObject(emptyFlipObjects, personFlipObjects, 300, true));
            for (int i = 0; i < startIndex; i++)
            {
                yield return StartCoroutine(FlipObject(allFlipObjects[CurrentIndex],
                    allFlipObjects[(CurrentIndex + 1) % allFlipObjects.Count], 300, true));
                CurrentIndex = (CurrentIndex + 1) % allFlipObjects.Count;
            }

            active = true;
        }
        else
        {
            // The speed bonus is read once per call, so for example flipcount 2 gives a target of
            // 800 for this flip.
            yield return StartCoroutine(FlipObject(emptyFlipObjects, personFlipObjects, 600+ Mathf.Clamp(flipcount*100,0,400)));
            // With startIndex 2 and demo mode off, 8 steps run, and 8 mod 6 leaves CurrentIndex
            // two past where it started.
            for (int i = 0; i < (demoMode ? startIndex : startIndex + allFlipObjects.Count); i++)
            {
            
                yield return StartCoroutine(FlipObject(allFlipObjects[CurrentIndex],
                    allFlipObjects[(CurrentIndex + 1) % allFlipObjects.Count], 600+ Mathf.Clamp(flipcount*100,0,400)));
                CurrentIndex = (CurrentIndex + 1) % allFlipObjects.Count;
            }

            active = true;
        }
    }

    /// <summary>
    /// Taps are disabled before the end sequence so Interact and delayFlip stop starting new flips.
    /// </summary>
    public void Complete(bool fastMode = false)
    {
        canBeInteractedWith = false;
        StartCoroutine(endFlip(fastMode));
    }


    private IEnumerator endFlip(bool fastMode = false)
    {
        
        // Fast mode sets full white emission on every material of the current set at once, then
        // flips the empty set to the hints instantly.
        if (fastMode)
        {
            foreach (var item in allFlipObjects[CurrentIndex])
            {
                foreach (var mat in item.GetComponent<MeshRenderer>().materials)
                { 
                    mat.EnableKeyword("_EMISSION");
                    mat.SetColor("_EmissionColor", new Color(1, 1, 1, 1));
                }
            }
            yield return StartCoroutine(FlipObject(emptyFlipObjects, hintObjects, 300, true));
            foreach (var item in hintObjects)
            {
                if (item.GetComponent<FlickerEmission>() != null)
                {
                    item.GetComponent<FlickerEmission>().StartFlicker();
                }
            }
        }
        else
        {

            yield return new WaitForSeconds(0.2f);

            // The slow path shakes the camera before the emission ramp.
            CameraShake.instance.AddTrauma(0.5f, true);
            foreach (var item in allFlipObjects[CurrentIndex])
            {
                item.GetComponent<Renderer>().material.EnableKeyword(
                    "_EMISSION");
                // Each object ramps separately: timer rises by 0.5 per second, so one object takes
                // about 2 seconds and a set of three about 6 seconds, ending at 1.4 times white.
                float timer = 0;
                while (timer < 1)
                {
                    timer += 0.5f * Time.deltaTime;

                    item.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(1, 1, 1, 1) * (timer * 1.4f));
                    yield return null;
                }
            }
            yield return new WaitForSeconds(1.5f);
            // The top and bottom parts come from the current set, so those are the parts swapped
            // out, while the rotating piece is hintObjects[1] instead of the set's own flap.
            List<GameObject> hintFlipObjects = new List<GameObject>();
            hintFlipObjects.Add(allFlipObjects[CurrentIndex][0]);
            hintFlipObjects.Add(hintObjects[1]);
            hintFlipObjects.Add(allFlipObjects[CurrentIndex][2]);
            yield return StartCoroutine(FlipObject(hintFlipObjects, hintObjects, 600));
            foreach (var item in hintObjects)
            {
                if (item.GetComponent<FlickerEmission>() != null)
                {
                    item.GetComponent<FlickerEmission>().StartFlicker();
                }
            }
        }
  
    }

    /// <summary>
    /// Rotates from[1] about local X from 0 toward 360 degrees at speed degrees per second,
    /// swapping the top and bottom renderers at the two thresholds. When it ends it hides and
    /// resets the flap, sets active again and clears flipSequence.
    /// </summary>
    private IEnumerator FlipObject(List<GameObject> from, List<GameObject> to, float targetSpeed = 600, bool fastMode = false)
    {
        active = false;
        float currentAngle = 0;
        flipcount += 1;
        bool topChanged = false;
        bool botChanged = false;
        // The speed is random between 2/3 and 3/2 of the target, so a target of 600 gives 400 to
        // 900 degrees per second.
        float speed = UnityEngine.Random.Range(targetSpeed * (2f / 3), targetSpeed * (3f / 2));

        // Only normal mode plays audio: the interact pitch is speed/600, so 900 degrees per second
        // plays at 1.5, and one of the two mechanic sounds is chosen at random, mechanicNormal
        // with 15 percent chance.
        if (!fastMode)
        {
            ((SimpleAudioEvent)myInteractAudio).pitch = new RangedFloat(speed / 600);
            if (UnityEngine.Random.Range(0, 1f) < 0.15f)
            {
                mechanicNormal.Play(mechanicAudio);

            }
            else
            {
                mechanicSpecial.Play(mechanicAudio);

            } 
            myInteractAudio.Play(myAudio);
        }
        else
        {
            finishQuick = true;
        }
        from[1].GetComponent<MeshRenderer>().enabled = true;
        // The condition tests the next step, so the angle never reaches 360 inside the loop.
        while (currentAngle + speed * Time.deltaTime < 360)
        {
            // Jumps straight to the end state, where both swaps apply because 360 exceeds both
            // thresholds. Clearing finishQuick lets the next flip run normally.
            if (finishQuick == true)
            {
                currentAngle = 360;
            if (currentAngle > 90 && topChanged == false)
            {
               from[2].GetComponent<MeshRenderer>().enabled = false;
                to[2].GetComponent<MeshRenderer>().enabled = true;
            }
            if (currentAngle > 270f && botChanged == false)
            {
                from[0].GetComponent<MeshRenderer>().enabled = false;
                to[0].GetComponent<MeshRenderer>().enabled = true;
            }
            from[1].transform.localEulerAngles = new Vector3(currentAngle, 0, 0);

            from[1].GetComponent<MeshRenderer>().enabled = false;
            from[1].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            active = true;
            finishQuick = false;
                flipSequence = null;
                yield break;
            }
            currentAngle += speed * Time.deltaTime;

            // These checks repeat on every later frame, which only re-sets the same renderer
            // state.
            if (currentAngle > 90 && topChanged == false)
            {
                from[2].GetComponent<MeshRenderer>().enabled = false;
                to[2].GetComponent<MeshRenderer>().enabled = true;
            }

            if (currentAngle > 270f && botChanged == false)
            {
                from[0].GetComponent<MeshRenderer>().enabled = false;
                to[0].GetComponent<MeshRenderer>().enabled = true;
            }

            from[1].transform.localEulerAngles = new Vector3(currentAngle, 0, 0);

            yield return null;
        }

        from[2].GetComponent<MeshRenderer>().enabled = false;
        // The swaps are forced after the loop because a large frame step can skip a threshold; a
        // frame going from 250 to 370 degrees exits the loop without the bottom swap.
        to[2].GetComponent<MeshRenderer>().enabled = true;
        from[0].GetComponent<MeshRenderer>().enabled = false;
        to[0].GetComponent<MeshRenderer>().enabled = true;
        from[1].GetComponent<MeshRenderer>().enabled = false;
        from[1].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        active = true;
        flipSequence = null;
    }

    /// <summary>
    /// Advances CurrentIndex as soon as a flip starts, so a tap during a flip queues the move to
    /// the set after the new index.
    /// </summary>
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        if (canBeInteractedWith)
        { 
            if (flipSequence != null)
            {
                if (!finishQuick)
                {
                    // The finishQuick guard keeps several taps during one flip from queueing
                    // several delayed flips.
                    StartCoroutine(delayFlip());
                }
                return;
            }

            if (active)
            {
                flipSequence = StartCoroutine(FlipObject(allFlipObjects[CurrentIndex],
                    allFlipObjects[(CurrentIndex + 1) % allFlipObjects.Count]));
                CurrentIndex = (CurrentIndex + 1) % allFlipObjects.Count;
                CompleteInteractable(false,this);
            }
        }
    }

    /// <summary>
    /// Sets finishQuick so the running flip ends on its next frame, then waits one frame and starts
    /// the next flip, unless Complete has disabled taps in the meantime.
    /// </summary>
    private IEnumerator delayFlip()
    {
        finishQuick = true;
        yield return null;
        if (!canBeInteractedWith)
        {
            yield break;
        }
        flipSequence = StartCoroutine(FlipObject(allFlipObjects[CurrentIndex],
            allFlipObjects[(CurrentIndex + 1) % allFlipObjects.Count]));
        CurrentIndex = (CurrentIndex + 1) % allFlipObjects.Count;
        CompleteInteractable(false,this);
    }
}

/*
 * Slides a gear along a straight track between minimalDisplacement and maximumDisplacement as the
 * pointer drags along moveDirection. On release it snaps the gear to one end and rewires the gear
 * chain's ChildGears links. Update turns pointer movement into lerpValue between 0 and 1, eases
 * currentValue toward it and positions the gear from currentValue. At 1 the gear joins prevGear,
 * or prevGearSpecial when prevGear is unset, and drives nextGear; at 0 it leaves. Once AddElastic
 * has run, releases no longer change the previous-gear link, and at 0 the gear drives elasticGear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Playables;

public class GearDisplaceInteractable : DragInteractable
{
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;

    public Vector2 moveDirection;

    [SerializeField]
    protected float goalValue;

    [SerializeField]
    protected float openSpeed = 8;
    public float lerpValue;

    protected float currentValue;

    AudioSource myAudio;

    bool hasElastic;

    [SerializeField]
    Gear prevGear;
    [SerializeField]
    FirstGearRotateInteractable prevGearSpecial;
    [SerializeField]
    Gear nextGear;

    Gear myGear;

    [SerializeField]
    Gear elasticGear;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Initialize()
    {
        base.Initialize();
        // Restored as completed: both values become 1 and the gear sits at the end goalValue
        // selects; IsFinished then keeps Update from moving it.
        if (MyCurrentState == CurrentState.Completed)
        {
            lerpValue = 1;
            currentValue = 1;
            if (goalValue == 1)
                transform.localPosition = maximumDisplacement;
            else
                transform.localPosition = minimalDisplacement;

            IsFinished = true;
        }
    }

    public void AddElastic()
    {
        hasElastic = true;
        // Links only while the gear sits at the disengaged end, putting elasticGear under this
        // gear and this gear under prevGear, and skips this if elasticGear is already a child.
        if (lerpValue == 0 && !myGear.ChildGears.Contains(elasticGear) && hasElastic)
        {
            myGear.ChildGears.Add(elasticGear);
            prevGear.ChildGears.Add(myGear);
        }
    }

    protected override void Start()
    {
        base.Start();
        myGear = GetComponent<Gear>();
        myAudio = GetComponent<AudioSource>();
        // Fraction of the track already covered: min (0,0,0), max (2,0,0) and current (0.5,0,0)
        // give 0.25. Min and max must differ or the ratio divides by zero.
        lerpValue = currentValue = Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement);
    }
    protected override void Update()
    {
        base.Update();

        if (IsFinished) return;

        if (IsInteracting)
        {
            Vector2 delta = InputProcessor.instance.GetDeltaPosition();

            // Dividing by screen size keeps drag speed the same at any resolution: 192 pixels
            // right on a 1920-wide screen is 0.1, so with moveDirection (1,0) and openSpeed 8
            // lerpValue rises by 0.8.
            delta.x /= Screen.width;
            delta.y /= Screen.height;

            lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(delta, moveDirection) * openSpeed, 0, 1);
        }

        // Eases at rate 20 per second; volume is this frame's step times 100, clamped to 0..1.
        currentValue += (lerpValue - currentValue) * (20 * Time.deltaTime);
        if (myAudio)
            myAudio.volume = Mathf.Clamp01(Mathf.Abs(lerpValue - currentValue) * (20 * Time.deltaTime) * 100);

        transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);
    }

    public float GetCurrentValue()
    {
        return currentValue;
    }

    protected override void Interact(Vector2 position)
    {
        // A finished gear still plays the interact sound but starts no drag; its volume is set to
        // zero and, since Update returns early, stays there.
        if (!IsFinished)
        {
            base.Interact(position);
            currentDisplacement = transform.localPosition;
        }

        if (myAudio)
        {
            myInteractAudio.Play(myAudio, 0);
        }
        

        if (myAudio)
            myAudio.volume = 0;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        // Snaps to the nearer end; Mathf.Round sends exactly 0.5 to 0, the disengaged end.
        lerpValue = Mathf.Round(lerpValue);
        
        if (lerpValue == 0)
        {
            // Disengaged: leave the driving gear's children unless elastic keeps the link, stop
            // driving nextGear, and drive elasticGear when elastic is present.
            if (prevGear)
            {
                if (prevGear.ChildGears.Contains(myGear) && !hasElastic)
                {
                    prevGear.ChildGears.Remove(myGear);
                }
            }
            else
            {
                if (prevGearSpecial.ChildGears.Contains(myGear) && !hasElastic)
                {
                    prevGearSpecial.ChildGears.Remove(myGear);
                }
            }

            if (myGear.ChildGears.Contains(nextGear))
            {
                myGear.ChildGears.Remove(nextGear);
            }

            if (!myGear.ChildGears.Contains(elasticGear) && hasElastic)
            {
                myGear.ChildGears.Add(elasticGear);
            }
        }
        else
        {
            // Engaged: join the driving gear's children unless elastic is present, drive nextGear
            // and drop elasticGear.
            if (prevGear)
            {
                if (!prevGear.ChildGears.Contains(myGear) && !hasElastic)
                {
                    prevGear.ChildGears.Add(myGear);
                }
            }
            else
            {
                if (!prevGearSpecial.ChildGears.Contains(myGear) && !hasElastic)
                {
                    prevGearSpecial.ChildGears.Add(myGear);
                }
            }

            if (!myGear.ChildGears.Contains(nextGear))
            {
                myGear.ChildGears.Add(nextGear);
            }

            if (myGear.ChildGears.Contains(elasticGear) && hasElastic)
            {
                myGear.ChildGears.Remove(elasticGear);
            }
        }

        if (myAudio)
            myAudio.Stop();
    }
}

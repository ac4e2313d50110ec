/*
 * Turns a dragged lever into a hoist for a hook and an ear. The lever's angle follows the
 * pointer's angle around the lever's screen position and is clamped between two limits. Each frame
 * that angle becomes liftSpeed, which moves the hook before the ear is hooked and drives the ear's
 * Animator afterwards. Placed, subscribed in Start, is what allows pickup. Lowering the hook far
 * enough then hooks the ear. When the ear animation ends, the ear and hook are hidden and
 * EarPanelPuzzle.ActivateSliders is called.
 */
using UnityEngine;
using DG.Tweening;

public class EarLeverRotateInteractable : DragInteractable
{
	[SerializeField]
	protected Vector3 rotationAxis;

	[SerializeField]
	protected Vector3 initialRotation;

	[SerializeField]
    protected Vector3 targetRotation;

	[SerializeField]
	protected float rotationOnStartInteraction;

	[SerializeField]
	protected Vector3 centrePoint;

	[SerializeField]
	protected Vector3 minimalRotation;

	[SerializeField]
	protected Vector3 maximumRotation;

	[SerializeField]
	bool rotationIsInverted;

	[SerializeField]
	bool freeRotation;

	private float offset;

	/// <summary>
	/// Angle in degrees about rotationAxis that the drag asks for; currentAngle moves toward it
	/// each frame.
	/// </summary>
	protected float goalAngle;

	protected float currentAngle;

	private Vector3 position;

	private float lastGoalAngle;

	private bool canPickUpEar;

    /// <summary>
    /// in ear
    /// </summary>
	[SerializeField]
	Transform hook;

	[SerializeField]
	PlaceInteractable hookPlace;

	[SerializeField]
	Animator ear1;

	[SerializeField]
	GameObject ear2;

	[SerializeField]
	GameObject topRope;

	private float liftSpeed;

	private bool canRemoveEar;

	[SerializeField]
	CameraNode node;

	private bool movedEar;

	private bool beeMoved;

	private bool ropeGone;

	private bool knotGone;

	private bool hookGone;

	[SerializeField]
	SimpleAudioEvent leverAudio;

	[SerializeField]
	SimpleAudioEvent hookingAudio;

	AudioSource myAudio;

	AudioSource liftAudio;

	float lastCurrentAngle;

	[SerializeField]
	MeshRenderer hookShadow;

	[SerializeField]
	MeshRenderer ropeShadow;

	/// <summary>
	/// Blend from 0 to 1 between the hook's lower and upper positions; 0.5 puts the hook at y
	/// 0.625.
	/// </summary>
	private float lerpValue = 0.5f;

    protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		liftAudio = ear1.GetComponent<AudioSource>();
		// The lift clip loops, and its volume is reset each frame from liftSpeed at the end of
		// Update.
		hookingAudio.Play(liftAudio, 0);
		liftAudio.loop = true;
		liftAudio.volume = liftSpeed;

		myAudio = GetComponent<AudioSource>();
		base.Start();
		// Reads the starting angle as the euler angles projected on the axis, e.g. axis (0,0,1)
		// and euler (0,0,30) give 30, then rebuilds the rotation about that single axis.
		currentAngle = goalAngle = Vector3.Dot(transform.localRotation.eulerAngles, rotationAxis);
		transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
		hookPlace.onInteractableComplete += Placed;
		node.onNodeSelected += NodeSelected;
	}

	/// <summary>
	/// Only marks the bee as moved once pickup is allowed and a BeeAnimations object exists in the
	/// scene.
	/// </summary>
	void NodeSelected(bool isSelected, CameraNode earNode)
	{
		if (!beeMoved && canPickUpEar && FindObjectOfType<BeeAnimations>())
		{
			beeMoved = true;
		}
	}

	/// <summary>
	/// Called by hookPlace on completion and also by EarPanelPuzzle.LoadStep1 when a saved step 1
	/// is restored. It unsubscribes itself, so only the first completion counts, and swaps the rope
	/// shadow for the hook shadows.
	/// </summary>
	public void Placed(bool placed, InteractableBase interactable)
	{
		canPickUpEar = true;

		hookPlace.onInteractableComplete -= Placed;
		hookShadow.enabled = true;
		hookShadow.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
		ropeShadow.enabled = false;

		if (FindObjectOfType<BeeAnimations>() != null)
        {
			beeMoved = true;
			node.onNodeSelected -= NodeSelected;
        }
	}

	protected override void Update()
    {
        base.Update();

        if (IsFinished)
        {
            return;
        }

        // Only runs while dragging and after a pointer position has been recorded.
        if (lastPosition != Vector2.zero && IsInteracting && canBeInteractedWith)
        {
            Vector3 target = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 dragPoint = (Vector3)InputProcessor.instance.GetPointerPosition() - target;
            lastGoalAngle = goalAngle;

            if (!rotationIsInverted)
            {
                // Subtracting the offset captured in Interact keeps the lever from jumping on
                // grab. Grabbing at 90° with currentAngle 20 stores 70, and moving the pointer to
                // 100° then asks for 30.
                goalAngle = Mathf.Atan2(dragPoint.y, dragPoint.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }
            else
            {
                goalAngle = -Mathf.Atan2(dragPoint.y, dragPoint.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
            }

            if (!freeRotation)
            {
                // Unwraps the atan2 seam. Going from 179° to -179° gives a difference of 358,
                // which rounds to one turn, so 360 is added and the goal becomes 181.
                if (Mathf.Abs(lastGoalAngle - goalAngle) > 180)
                {
                    goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
                }
            }
        }

		if (!freeRotation)
		{
			if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
			{
				// Moves by the remaining gap, capped at ±35 and scaled by 12·deltaTime. At 60 fps
				// a 100° gap moves 35·12/60 = 7° this frame.
				currentAngle += Mathf.Clamp(goalAngle - currentAngle, -35, 35) * Time.deltaTime * 12;
			}
			else
			{
				currentAngle += Mathf.Clamp(goalAngle - currentAngle, -35, 35) * Time.deltaTime * 12;
			}
		}
        else
        {
			// Free mode eases toward the goal by 30·deltaTime (0.5 at 60 fps) and folds the result
			// back into the 0 to 360 range.
			currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360) % 360;
		}

        if (!freeRotation)
        {
			// The limits are the min and max vectors projected on the axis, and the bounds are
			// swapped so Mathf.Clamp gets the smaller one first.
			if (Vector3.Dot(rotationAxis, minimalRotation) < Vector3.Dot(rotationAxis, maximumRotation))
			{
				currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, minimalRotation), Vector3.Dot(rotationAxis, maximumRotation));
			}
			else
			{
				currentAngle = Mathf.Clamp(currentAngle, Vector3.Dot(rotationAxis, maximumRotation), Vector3.Dot(rotationAxis, minimalRotation));
			}
		}

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        // Lift speed comes from the lever angle relative to the limit span. With limits -30 and
        // 30, an angle of 15 gives -0.5 and an angle of 0 gives 0.
        liftSpeed = (-currentAngle / (Vector3.Dot(rotationAxis, maximumRotation) - Vector3.Dot(rotationAxis, minimalRotation))) * 2;
		// Integrates liftSpeed over time, so -0.5 lowers lerpValue from 0.5 to 0 in one second.
		lerpValue = Mathf.Clamp01(lerpValue + liftSpeed * Time.deltaTime);

		if (hook.localPosition.y > 0.72f)
		{
			if(topRope.activeSelf)
				topRope.SetActive(false);
        }
        else
        {
			if (!topRope.activeSelf)
				topRope.SetActive(true);
		}

        if (!canRemoveEar)
        {
            // Before the ear is hooked, the hook moves between y 0.5 and y 0.75. Zeroing liftSpeed
            // below only affects the volume set at the end of Update, because liftSpeed is
            // recomputed next frame.
            hook.localPosition = Vector3.Lerp(new Vector3(0.485075f, 0.5f, 0.21375f), new Vector3(0.485075f, 0.75f, 0.21375f), lerpValue);
            if (liftSpeed < 0)
            {
                if(ear1.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
                {
                    liftSpeed = 0;
                }
            }
		}
        else
        {
            // After hooking, liftSpeed is the Animator's playback speed, limited to ±1.
            liftSpeed = Mathf.Clamp(liftSpeed, -1, 1);
            // Once the hook reaches y 0.95 with the ear still shown, the ear is forced upward at
            // 1.3 and zoom is locked.
            if (hook.localPosition.y >= 0.95f && ear2.activeInHierarchy)
            {
                liftSpeed = 1.3f;
                liftAudio.volume = Mathf.Clamp01(Mathf.Abs(liftSpeed));
                InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, false);
			}
            if (liftSpeed < 0)
            {
				// Lowering stops at 30% of the clip. The early return also skips the completion
				// checks and audio for this frame.
				if (ear1.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
				{
					liftSpeed = 0;
					ear1.SetFloat("LiftSpeed", liftSpeed);
                    liftAudio.volume = Mathf.Abs(liftSpeed);
					return;
				}
			}
			ear1.SetFloat("LiftSpeed", liftSpeed);
            // Snaps a clip that ran before its start back to 0, so raising starts from the
            // beginning.
            if(ear1.GetCurrentAnimatorStateInfo(0).normalizedTime < 0 && liftSpeed > 0)
            {
                ear1.ForceStateNormalizedTime(0);
			}

			if (hook.localPosition.y > 0.6f)
            {
				ear1.SetFloat("RotateSpeed", 1);

			}
            else
            {
				ear1.SetFloat("RotateSpeed", 0);
			}
		}

        // Pickup needs the hook below y 0.52. Since the hook's floor is 0.5 + 0.25·lerpValue, this
        // means lerpValue under 0.08. The hook is then moved to y 0.6089 and the ear squashes for
        // 0.1 s before springing back over 0.5 s.
        if(hook.localPosition.y < 0.52f && canPickUpEar)
        {
            hook.localPosition = new Vector3(0.485075f, 0.608874f, 0.21375f);
            ear1.enabled = true;
            //Pick up the ear
            Sequence sequence = DOTween.Sequence();
            sequence.Append(ear2.transform.DOScaleY(0.9f, 0.1f));
            sequence.Join(ear2.transform.DOScaleX(1.1f, 0.1f));
            sequence.Append(ear2.transform.DOScaleY(1, 0.5f).SetEase(Ease.OutElastic));
            sequence.Join(ear2.transform.DOScaleX(1, 0.5f).SetEase(Ease.OutElastic));

            canRemoveEar = true;

            if(canRemoveEar)
                movedEar = true;
        }

        // Unity's Vector3 == compares approximately, so this fires when the hook sits at the upper
        // endpoint.
        if(hook.localPosition == new Vector3(0.485075f, 0.75f, 0.21375f) && canRemoveEar)
        {
            CompleteInteractable(true, this);
        }

        // Runs once, because canBeInteractedWith is cleared. It needs an EarPanelPuzzle in the
        // scene.
        if (ear1.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f && canBeInteractedWith)
        {
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
            ear1.GetComponent<AudioSource>().loop = false;
            ear1.GetComponent<AudioSource>().Stop();

			ear2.SetActive(false);
            hook.gameObject.SetActive(false);

            canBeInteractedWith = false;
            FindObjectOfType<EarPanelPuzzle>().ActivateSliders();
        }

        // knotGone makes the knot parts change only when the hook crosses y 0.85 in either
        // direction.
        if (hook.localPosition.y >= 0.85f && !knotGone)
        {
			hook.transform.GetChild(2).gameObject.SetActive(false);
            hook.transform.GetChild(3).GetComponent<MeshRenderer>().enabled = false;
            knotGone = true;
        }
        if(hook.localPosition.y < 0.85f && knotGone)
        {
			hook.transform.GetChild(2).gameObject.SetActive(true);
			hook.transform.GetChild(3).GetComponent<MeshRenderer>().enabled = true;
			knotGone = false;
        }

        // The hook parts are hidden once at y 0.98 and are not shown again by this script.
        if(hook.localPosition.y >= 0.98f && !hookGone)
        {
			hook.transform.GetChild(0).gameObject.SetActive(false);
            hook.transform.GetChild(3).gameObject.SetActive(false);
            hookGone = true;
        }

		liftAudio.volume = Mathf.Clamp01(Mathf.Abs(liftSpeed));
        // Adding (target − volume) sets the volume straight to the target, which is the angle
        // change this frame divided by 10, so a 5° step gives 0.5.
        myAudio.volume += ((Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10) - myAudio.volume);
        lastCurrentAngle = currentAngle;
	}

    protected override void StopInteraction(Vector2 position)
    {
        myAudio.Stop();
        base.StopInteraction(position);
        // With the goal at 0, a released lever swings back toward 0, which drives liftSpeed toward
        // 0 when 0 lies within the limits.
        goalAngle = 0;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        if (myAudio)
        {
            myAudio.loop = true;
            myInteractAudio.Play(myAudio, 0);
            myAudio.volume = 0;
        }

		Vector3 target = Camera.main.WorldToScreenPoint(transform.position);
		Vector3 dragPoint = (Vector3)InputProcessor.instance.GetPointerPosition() - target;

		if (!rotationIsInverted)
		{
			// Stores the pointer angle minus the current angle, so the next drag frame starts from
			// where the lever already is.
			rotationOnStartInteraction = Mathf.Atan2(dragPoint.y, dragPoint.x) * Mathf.Rad2Deg - currentAngle;
		}
		else
		{
			rotationOnStartInteraction = -Mathf.Atan2(dragPoint.y, dragPoint.x) * Mathf.Rad2Deg - currentAngle;
		}
	}
}

/*
 * Turns one of the peekhole rings or pointers around rotationAxis by following the pointer's angle
 * around the piece's screen position, then snaps it to one of twelve 30-degree positions on
 * release. Interact records the angle between the pointer and the current rotation. Update turns
 * currentAngle toward goalAngle each frame and undoes the turn when the piece would touch the
 * collider of its beforePointer or afterPointer. StopInteraction picks the index and goal angle
 * that Update then turns the piece to. Neighbours read each other's currentIndex on release, so a
 * piece moves off an index a neighbour already holds; SetIndex sets the index from outside.
 */
using UnityEngine;

public class PeekholeComputerRotateInteractable : DragInteractable
{
    [SerializeField] protected Vector3 rotationAxis;
    [SerializeField] protected Vector3 initialRotation;
    [SerializeField] protected Vector3 targetRotation;
    [SerializeField] protected float rotationOnStartInteraction;
    [SerializeField] protected Vector3 centrePoint;
    [SerializeField] protected Vector3 minimalRotation;
    [SerializeField] protected Vector3 maximumRotation;
    [SerializeField] private bool rotationIsInverted;
    [SerializeField] private bool freeRotation;
    [SerializeField] private SimpleAudioEvent snapSound;
    private float offset;
    protected float goalAngle;
    protected float currentAngle;

    [SerializeField] private PeekholeComputerRotateInteractable beforePointer;
    [SerializeField] private PeekholeComputerRotateInteractable afterPointer;

    float minDistance = 0.1f;
    [SerializeField] 
    float distanceAmount = 0.073f;

    /// <summary>
    /// Index shown at currentAngle 0; index k is reached at angle -(k - startIndex) * 30.
    /// </summary>
    [SerializeField] private int startIndex;
    
    private Vector3 position;

    private float lastGoalAngle;
    /// <summary>
    /// Read by the neighbouring pieces when they are released; a 0 still here at Start is replaced
    /// by startIndex.
    /// </summary>
    public int currentIndex;
    private float currentSmallestDistance;
    private float lastDistance;
    BoxCollider beforeCollider;
    BoxCollider afterCollider;
    BoxCollider myCollider;
    private float lastCurrentAngle;
    private AudioSource myAudio;
    
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
      // Unless currentAngle was set earlier it is 0, so this replaces any scene rotation with no
      // rotation about rotationAxis.
      transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);

      if (currentIndex == 0)
      {
          currentIndex = startIndex;
      }
      
       // Both neighbours must be assigned; their colliders are the stops this piece may not turn
       // into.
       beforeCollider = beforePointer.GetComponent<BoxCollider>();
       afterCollider = afterPointer.GetComponent<BoxCollider>();
       myCollider = GetComponent<BoxCollider>();
       myAudio = GetComponent<AudioSource>();
    }

    protected override void Update()
    {
        base.Update();
        if (IsFinished) return;

        float lastAngle = currentAngle;
        
        // The goal follows the pointer only while dragged and once a pointer position has been
        // seen; otherwise the goal set on release or by SetIndex stays.
        if(lastPosition != Vector2.zero && IsInteracting){
            
            
            if (name == "PeekHolePointer1" || name == "PeekholeRingTop")
            {
                lastDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.up * distanceAmount),
                    afterCollider.bounds.SqrDistance(transform.position + transform.up * distanceAmount));
            }
            if (name == "PeekHolePointer2" || name == "PeekholeRingLeft")
            {
                lastDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * -distanceAmount),
                    afterCollider.bounds.SqrDistance(transform.position + transform.right * -distanceAmount));
            }
            if (name == "PeekHolePointer3" || name == "PeekholeRingRight")
            {
                lastDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * distanceAmount),
                    afterCollider.bounds.SqrDistance(transform.position + transform.right * distanceAmount));
            }
            
          // The pointer's direction from the piece's screen position gives an absolute angle;
          // subtracting rotationOnStartInteraction makes it relative to where the drag began.
          Vector3 centrePosition = Camera.main.WorldToScreenPoint(transform.position);
          Vector3 vectorFromCenter = (Vector3)InputProcessor.instance.GetPointerPosition() - centrePosition;

          lastGoalAngle = goalAngle;
          
          if (!rotationIsInverted)
          {
              goalAngle = Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
          }
          else
          {
              goalAngle = -Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - rotationOnStartInteraction;
          }

          // Keeps the goal continuous across the ±180 wrap of Atan2: from 170 to -175 the
          // difference 345 rounds to one turn, so the goal becomes 185 instead of jumping by 345
          // degrees.
          if (!freeRotation && Mathf.Abs(lastGoalAngle - goalAngle) > 180)
          {
              goalAngle += Mathf.Round((lastGoalAngle - goalAngle) / 360) * 360;
          }
      }

        // Without free rotation the angle moves at most 5 degrees per frame in either branch and
        // is not wrapped; with it, it moves 240 degrees per second while more than 10 degrees
        // away, then eases in, kept within 0 to 360.
        if (!freeRotation)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
            else
            {
                currentAngle += Mathf.Clamp(goalAngle - currentAngle, -5, 5);
            }
        }
        else
        {
            if (Mathf.Abs(Mathf.DeltaAngle(currentAngle, goalAngle)) > 10)
            {
                currentAngle = (Mathf.MoveTowardsAngle(currentAngle, goalAngle, 240 * Time.deltaTime) + 360f) % 360f;
            }
            else
            {
                currentAngle = (Mathf.LerpAngle(currentAngle, goalAngle, 30 * Time.deltaTime) + 360f) % 360f;
            }
        }

        transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        
        // A probe point distanceAmount along the piece's up, left or right axis, chosen by name,
        // is measured as squared distance to the neighbours' bounds; for any other name the value
        // from an earlier frame stays.
        if (name == "PeekHolePointer1" || name == "PeekholeRingTop")
        {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.up * distanceAmount),
                afterCollider.bounds.SqrDistance(transform.position + transform.up * distanceAmount));
        }
        if (name == "PeekHolePointer2" || name == "PeekholeRingLeft")
        {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * -distanceAmount),
                afterCollider.bounds.SqrDistance(transform.position + transform.right * -distanceAmount));
        }
        if (name == "PeekHolePointer3" || name == "PeekholeRingRight")
        {
            currentSmallestDistance = Mathf.Min(beforeCollider.bounds.SqrDistance(transform.position + transform.right * distanceAmount),
                afterCollider.bounds.SqrDistance(transform.position + transform.right * distanceAmount));
        }
        // A probe within 0.01 units (squared 0.0001) of a neighbour undoes this frame's turn, so a
        // dragged piece stops at its neighbours.
        if (currentSmallestDistance < 0.0001f && IsInteracting)
        {
            

            currentAngle = lastAngle;
            
            transform.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
        }
        
        // Sets the volume to this frame's turn divided by 10: 5 degrees gives 0.5, no turn
        // silences it, and 10 or more is full volume since an AudioSource keeps volume within 0 to
        // 1.
        myAudio.volume +=Mathf.Abs(Mathf.DeltaAngle(lastCurrentAngle, currentAngle)) / 10 - myAudio.volume;
        lastCurrentAngle = currentAngle;
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        goalAngle =  -Mathf.Round(currentAngle / 30) * 30;
        
        // Rounds the angle to the nearest 30-degree step counted from startIndex; the added 120
        // turns keep the sum positive for % 12. With startIndex 2 and currentAngle -60: 3660 / 30
        // = 122, 2 + 122 = 124, 124 % 12 = 4, goal -(4 - 2) * 30 = -60.
        currentIndex = (startIndex + Mathf.RoundToInt((-currentAngle + 120 * 30) / 30)) % 12;
        goalAngle =  -(currentIndex - startIndex) * 30;
        // When a neighbour already holds that index this piece moves one index further, up while
        // currentAngle is below goalAngle + 360, and the + 12 wraps -1 to 11.
        if (beforePointer.currentIndex == currentIndex || afterPointer.currentIndex == currentIndex)
        {
            if (currentAngle < goalAngle + 360)
            {
                currentIndex += 1;
            }
            else
            {
                currentIndex -= 1;
            }
            currentIndex = (currentIndex + 12) % 12;
        }

        // The looping drag sound from Interact is stopped before the snap sound plays once.
        myAudio.Stop();
        if (snapSound != null && myAudio)
        {
           
            myAudio.loop = false;
            snapSound.Play(myAudio);
        }
        // Recomputed from the possibly shifted index; after release Update turns the piece there.
        goalAngle = -(currentIndex - startIndex) * 30;
        
        // The neighbour colliders get the same 0.025 cube Interact gives them, so the stops match
        // on every drag.
        beforeCollider.size = new Vector3(0.025f, 0.025f, 0.025f);
        afterCollider.size = new Vector3(0.025f, 0.025f, 0.025f);
        
        CompleteInteractable(false,this);
    }

    protected override void Interact(Vector2 position){
        base.Interact(position);

        if (myAudio)
        {
            myAudio.loop = true;
           myInteractAudio.Play(myAudio);
        }
        
        Vector3 centerPosition = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 vectorFromCenter = (Vector3)InputProcessor.instance.GetPointerPosition() - centerPosition;

        if (!rotationIsInverted)
        {
            // The start offset is the pointer's angle minus currentAngle, so the first goal in
            // Update equals currentAngle and the piece does not jump: pointer at 90 and
            // currentAngle 30 give 60, and 90 - 60 = 30.
            rotationOnStartInteraction = Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - currentAngle;
        }
        else
        {
            rotationOnStartInteraction = -Mathf.Atan2(vectorFromCenter.y, vectorFromCenter.x) * Mathf.Rad2Deg - currentAngle;
        }

        beforeCollider.size = new Vector3(0.025f, 0.025f, 0.025f);
        afterCollider.size = new Vector3(0.025f, 0.025f, 0.025f);
    }
    
    /// <summary>
    /// Sets the index without a drag; Update turns the piece to the matching goal angle unless it
    /// is finished.
    /// </summary>
    public void SetIndex(int index)
    {
        Debug.Log(index);
        
        currentIndex = index;
        goalAngle =  -(currentIndex - startIndex) * 30;
    }
}

/*
 * Controls a draggable black chess piece that the player moves through a fixed sequence of squares
 * against a scripted white piece. Update raycasts the pointer onto the board while dragging and
 * eases both pieces toward their target positions, driving their move sounds by speed. On release,
 * StopInteraction snaps the pointer to a square and either keeps the piece in place, advances the
 * sequence and schedules white's reply, or resets both pieces. After the fourth correct move it
 * ends the puzzle through AlbertChessPuzzle. Start chooses between the normal and the alternate
 * position lists by the GameTokenManager id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbertChessInteractable : DragInteractable
{
    Transform lastTargetTransform;
    Transform targetCollider;
    public delegate void ChessDragged(bool isFinished, InteractableBase interactable);
    public ChessDragged onChessDragged;
    Camera mainCamera;
    public Vector3 targetPosition;
    public Vector3 whiteTargetPosition;
    bool completed;
    AudioSource myAudio;
    public Collider currentChessBoard;
    Vector3 currentPointer;
    /// <summary>
    /// Positions are board cells as signed integers from -3 to 3 with no zero. White lists are read
    /// at currentIndex + 1 up to index 5, and black lists up to index 4.
    /// </summary>
    [SerializeField] List<Vector3> whitePositions; 
    [SerializeField] List<Vector3> blackPositions;
    [SerializeField] List<Vector3> whitePositionsAlt;
    [SerializeField] List<Vector3> blackPositionsAlt;
    [SerializeField] Transform whitePiece;
    SpriteRenderer myFrontRenderer;
    SpriteRenderer myChildRenderer;
    [SerializeField] SimpleAudioEvent move;
    [SerializeField] SimpleAudioEvent moveStartEnd;
    int currentIndex = 0;
    public bool activated;
    Coroutine whiteNext;
    bool below = false;
    /// <summary>
    /// Positions from the previous frame, used only to measure how far each piece moved this frame.
    /// </summary>
    Vector3 lastPositionBlack;
    Vector3 lastPositionWhite;
    AudioSource whiteSource;

    int idVersion = 0;
    bool loadingFromSave = false;
    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();
        whiteSource = whitePiece.GetComponent<AudioSource>();
        mainCamera = Camera.main;
        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }
        if (idVersion == 1)
        {
            whitePositions = whitePositionsAlt;
            blackPositions = blackPositionsAlt;
        }
        // SetFinal sets loadingFromSave; if it runs before Start, the piece is restored to the end
        // position instead of being reset.
        if (!loadingFromSave)
        {
            Reset();
        }
        else
        {
            SetFinal();
        }
        myFrontRenderer = GetComponent<SpriteRenderer>();
        myChildRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        // The sound starts playing but muted; Update sets the volume each frame from how fast the
        // piece moves.
        move.Play(myAudio);
        myAudio.volume = 0;
        whiteSource.volume = 0;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();
        // The below flag makes the sorting order change only when the piece crosses white's
        // height: below it draws in front (10/11), above it draws behind (4/5).
        if(transform.position.y < whitePiece.position.y && !below)
        {
            myFrontRenderer.sortingOrder = 10;
            myChildRenderer.sortingOrder = 11;
            below = true;
        }
        else if(transform.position.y > whitePiece.position.y && below)
        {
            myFrontRenderer.sortingOrder = 4;
            myChildRenderer.sortingOrder = 5;
            below = false;
        }
        if (IsInteracting && activated)
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }
            RaycastHit hit;
            // Only colliders on layer 12 are hit; the first one hit is kept as the board for all
            // later square math.
            if (Physics.Raycast(mainCamera.ScreenPointToRay(InputProcessor.instance.GetPointerPosition()), out hit, Mathf.Infinity, 1<<12))
            {
                if (currentChessBoard == null)
                {
                    currentChessBoard = hit.collider;
                }
                currentPointer = hit.point;
                targetPosition = transform.parent.InverseTransformPoint(hit.point);
                // The depth is fixed at -0.025 so only the board-plane position follows the
                // pointer.
                targetPosition = new Vector3(targetPosition.x, targetPosition.y, -0.025f);
                if (lastTargetTransform != hit.collider.transform)
                {
                    lastTargetTransform = targetCollider;
                    targetCollider = hit.collider.transform;
                }
            }

        }
        // A zero target means no target has been set, so the piece stays where it is.
        if (targetPosition != Vector3.zero )
        {
            lastPositionBlack = transform.localPosition;
            if (IsInteracting)
            {
                // Each frame closes a fraction of the remaining gap: 12 × deltaTime while dragging
                // and 4 × deltaTime otherwise, so the piece eases in and slows near the target.
                transform.localPosition += (targetPosition - transform.localPosition) * 12 * Time.deltaTime;
            }
            else
            {
                transform.localPosition += (targetPosition - transform.localPosition) * 4 * Time.deltaTime;
            }
            if (myAudio)
            {
                // Volume follows this frame's step: distance × 20 × deltaTime × 8, clamped to
                // 0..1. At 60 fps the factor is about 2.67, so a step of 0.1 gives about 0.27.
                myAudio.volume = Mathf.Clamp01(Vector3.Distance(lastPositionBlack, transform.localPosition) * (20 * Time.deltaTime) * 8);
            }
           
        }
        lastPositionWhite = whitePiece.localPosition;
        if (whiteTargetPosition != Vector3.zero)
        {
            whitePiece.localPosition += (whiteTargetPosition - whitePiece.localPosition) * 4 * Time.deltaTime;
        }
        whiteSource.volume = Mathf.Clamp01(Vector3.Distance(lastPositionWhite, whitePiece.localPosition) * (20 * Time.deltaTime) * 8);
    }

    public void Reset(Vector3 position, Transform hitTransform)
    {
        targetPosition = transform.parent.InverseTransformPoint(position);
        targetPosition = new Vector3(targetPosition.x, targetPosition.y, -0.025f);
        if (lastTargetTransform != hitTransform)
        {
            lastTargetTransform = targetCollider;
            targetCollider = hitTransform;
        }
        lastTargetTransform = targetCollider;
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }

    protected override void StopInteraction(UnityEngine.Vector2 position)
    {
        base.StopInteraction(position);
        if(onChessDragged != null)
        {
            onChessDragged(true, this);
        }
        if(currentPointer != Vector3.zero)
        {
            float xCoord;
            // The offset from the board center is scaled so that each half spans 3 cells, then
            // moved to the center of its cell. For example, 1.2 cells right gives ceil 2 − 0.5 =
            // 1.5, and 1.2 left gives floor −2 + 0.5 = −1.5.
            if (currentPointer.x - currentChessBoard.bounds.center.x > 0)
                xCoord = Mathf.CeilToInt((currentPointer.x - currentChessBoard.bounds.center.x) / currentChessBoard.bounds.extents.x * 3f) - 0.5f;
            else
                xCoord = Mathf.FloorToInt((currentPointer.x - currentChessBoard.bounds.center.x) / currentChessBoard.bounds.extents.x * 3f) + 0.5f;
            float yCoord;
            if (currentPointer.y - currentChessBoard.bounds.center.y > 0)
                yCoord = Mathf.CeilToInt((currentPointer.y - currentChessBoard.bounds.center.y) / currentChessBoard.bounds.extents.y * 3f) - 0.5f;
            else
                yCoord = Mathf.FloorToInt((currentPointer.y - currentChessBoard.bounds.center.y) / currentChessBoard.bounds.extents.y * 3f) + 0.5f;
            // Rounds away from zero to the cell label, so 1.5 becomes 2 and −1.5 becomes −2,
            // matching the entries in the position lists.
            int xFinal = xCoord > 0 ? Mathf.CeilToInt(xCoord) : Mathf.FloorToInt(xCoord);
            int yFinal = yCoord > 0 ? Mathf.CeilToInt(yCoord) : Mathf.FloorToInt(yCoord);
            // Dropping the piece back on its current square just snaps it to that square's center,
            // without counting a move.
            if(blackPositions[currentIndex] == new Vector3(xFinal, yFinal))
            {
                targetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3(xCoord * currentChessBoard.bounds.extents.x / 3, yCoord * currentChessBoard.bounds.extents.y / 3, 0));
                return;
            }
            else if(blackPositions[currentIndex + 1] == new Vector3(xFinal, yFinal))
            {
                // The next square in the sequence counts as a move; reaching index 4 deactivates
                // dragging and starts the puzzle's completion.
                currentIndex++;
                if(currentIndex == 4)
                {
                    activated = false;
                    StartCoroutine(FindObjectOfType<AlbertChessPuzzle>().Complete());
                }

                // White replies 0.8 s later, reading currentIndex when the wait ends.
                StartCoroutine(DelayWhiteMove()); 
                targetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3(xCoord * currentChessBoard.bounds.extents.x / 3, yCoord * currentChessBoard.bounds.extents.y / 3, 0));
            }
            else
            {
                // Any other square sends both pieces back to the start of the sequence.
                Reset(false);
            }

        }
        currentPointer = Vector3.zero;
    }

    public void SetFinal()
    {
        loadingFromSave = true;
        currentIndex = 4;
        // Converts a cell label back to the cell center: the label moves 0.5 toward zero and is
        // scaled by a third of the board's extent, so 2 becomes 1.5 × extent / 3. Black goes to
        // index 4 and white to index 5.
        targetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((blackPositions[currentIndex].x + -0.5f * Mathf.Sign(blackPositions[currentIndex].x)) * currentChessBoard.bounds.extents.x / 3, (blackPositions[currentIndex].y + -0.5f * Mathf.Sign(blackPositions[currentIndex].y)) * currentChessBoard.bounds.extents.y / 3, 0));
        whiteTargetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((whitePositions[currentIndex+1].x + -0.5f * Mathf.Sign(whitePositions[currentIndex+1].x)) * currentChessBoard.bounds.extents.x / 3, (whitePositions[currentIndex+1].y + -0.5f * Mathf.Sign(whitePositions[currentIndex+1].y)) * currentChessBoard.bounds.extents.y / 3, 0));
    }

    public void Reset(bool immediate = false)
    {
        // Stops a pending opening reply held in whiteNext before starting a new one, so only one
        // is queued through this handle.
        currentIndex = 0;
        if(whiteNext != null)
        {
            StopCoroutine(whiteNext);
        }
        // Without a board yet, the old targets are kept.
        if (currentChessBoard != null)
        {
            targetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((blackPositions[0].x + -0.5f * Mathf.Sign(blackPositions[0].x)) * currentChessBoard.bounds.extents.x / 3, (blackPositions[0].y + -0.5f * Mathf.Sign(blackPositions[0].y)) * currentChessBoard.bounds.extents.y / 3, 0));
            whiteTargetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((whitePositions[0].x + -0.5f * Mathf.Sign(whitePositions[0].x)) * currentChessBoard.bounds.extents.x / 3, (whitePositions[0].y + -0.5f * Mathf.Sign(whitePositions[0].y)) * currentChessBoard.bounds.extents.y / 3, 0));
        }
        if (immediate)
        {
            // An immediate reset places white on its start square at once instead of easing it
            // there.
            whitePiece.localPosition = whiteTargetPosition;
        }
        whiteNext = StartCoroutine(WhiteNext());
    }

    IEnumerator DelayWhiteMove()
    {
        yield return new WaitForSeconds(0.8f);
        whiteTargetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((whitePositions[currentIndex + 1].x + -0.5f * Mathf.Sign(whitePositions[currentIndex + 1].x)) * currentChessBoard.bounds.extents.x / 3, (whitePositions[currentIndex + 1].y + -0.5f * Mathf.Sign(whitePositions[currentIndex + 1].y)) * currentChessBoard.bounds.extents.y / 3, 0));
    }
    IEnumerator WhiteNext()
    {
        yield return new WaitForSeconds(1f);
        // One second after a reset, white makes its opening move to entry 1 and its move sound
        // plays unless it is already playing.
        whiteTargetPosition = transform.parent.InverseTransformPoint(currentChessBoard.bounds.center + new Vector3((whitePositions[1].x + -0.5f * Mathf.Sign(whitePositions[1].x)) * currentChessBoard.bounds.extents.x / 3, (whitePositions[1].y + -0.5f * Mathf.Sign(whitePositions[1].y)) * currentChessBoard.bounds.extents.y / 3, 0));
        if (whiteSource == null)
        {
            whiteSource = whitePiece.GetComponent<AudioSource>();
        }
        if (!whiteSource.isPlaying)
        {
            move.Play(whiteSource);
        }
        whiteNext = null;
    }
}

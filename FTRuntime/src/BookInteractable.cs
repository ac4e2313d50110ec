/*
 * Turns taps and drags on an Endless Book component into page turns. The first tap opens the book.
 * After that, a tap starts a half-second turn toward the tapped side, or, during an unfinished
 * turn, records the current animation time. Update then scrubs the turn from that time by
 * horizontal drag distance, and StopInteraction lets the book finish it. PageCompleted resets the
 * flags that gate the next tap.
 */
using UnityEngine;

public class BookInteractable : DragInteractable
{
    public static BookInteractable instance;
    private bool completed = true;
    private int direction;
    private echo17.EndlessBook.EndlessBook myBook;
    private bool opened;
    private bool isOpening;
    private float lastFrame;
    private float regrabbedFrame;
    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        myBook = GetComponent<echo17.EndlessBook.EndlessBook>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        // Taps are ignored until the opening animation calls PageCompleted.
        if (isOpening)
        {
            return;
        }
        
        if (!opened)
        {
            myBook.SetState(echo17.EndlessBook.EndlessBook.StateEnum.OpenMiddle, 1f, PageCompleted);
            isOpening = true;
        }
        else if (completed)
        {
            // The book's screen-space x splits the sides; a tap exactly on it starts no turn.
            if (position.x > Camera.main.WorldToScreenPoint(transform.position).x)
            {
                completed = !myBook.TurnForward(0.5f, PageCompleted);
                direction = 1;
            }
            else if (position.x < Camera.main.WorldToScreenPoint(transform.position).x)
            {
                completed = !myBook.TurnBackward(0.5f, PageCompleted);
                direction = -1;
            }
        }
        else
        {
            // Scrubbing resumes from where the unfinished animation now is.
            regrabbedFrame = myBook.GetNormalizedAnimationTime();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (IsInteracting)
        {
            // With regrabbedFrame 0 and direction 1, dragging left by half the screen width gives
            // 0.5 × 2 = 1, a fully turned frame.
            lastFrame = regrabbedFrame + 
                        ((StartPosition-InputProcessor.instance.GetPointerPosition()).x)/Screen.width*2*direction;
            myBook.TurnPageFrame(lastFrame, direction);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        myBook.FinishTurning();
        base.StopInteraction(position);
    }

    private void PageCompleted(echo17.EndlessBook.EndlessBook.StateEnum fromState,
        echo17.EndlessBook.EndlessBook.StateEnum toState, int pageNumber)
    {
        completed = true;
        regrabbedFrame = 0;
        isOpening = false;
        opened = true;
    }
}

/*
 * Lifts an object a little when it is pressed and hands it to the selection manager. The first
 * Interact raises the target, brightens the color and waits for the next processed click. That
 * click selects the object and then waits for a release instead. The release drops the object back
 * down along the curve. PlacedObject plays a disappear effect at the object and hides it.
 */
using UnityEngine;

public class InsidePickUpInteractable : DragInteractable
{
    [SerializeField]
    private AnimationCurve curve;
    protected Vector2 startPositionCursor;
    public string Name;
    protected Vector3 initialPosition, targetposition;
    protected float zValue;
    private float lerpValue = 1;
    private bool selected;
    protected override void Start()
    {
        base.Start();
        initialPosition = targetposition = transform.position;

    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        startPositionCursor = Input.mousePosition;
        if (!selected)
        {
            selected = true;
            // A lift of 0.0025 world units; the ease down in Update starts from this same raised
            // point.
            targetposition = initialPosition + (0.0025f) * Vector3.up;
            InputProcessor.instance.onProcessClick += ProcessClick;
            targetColorMultiplier = 1.2f;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (selected)
        {
            // Each frame closes deltaTime × 8 of the remaining gap, about 13% at 60 fps.
            transform.position += (targetposition - transform.position) * Time.deltaTime * 8;
        }
        else
        {
            // lerpValue is reset to 0 on release and rises by 4 per second, so the drop lasts a
            // quarter second. It starts at 1, so nothing moves before the first release.
            if (lerpValue < 1)
            {
                lerpValue += Time.deltaTime * 4;

                transform.position = Vector3.Lerp(initialPosition + (0.0025f) * Vector3.up, initialPosition, curve.Evaluate(lerpValue));
            }
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        isBeingDragged = false;
        lastPosition = Vector2.zero;
        startPosition = Vector2.zero;
        currentPosition = Vector2.zero;
        endPosition = Vector2.zero;
    }

    public virtual void PlacedObject()
    {
        var particle = GameObject.Find("DissappearEffect");

        if (particle)
        {
            particle.transform.position = transform.position;
            particle.transform.eulerAngles = transform.eulerAngles;
            particle.GetComponent<Animator>().Play("DissappearEffect", 0, 0);
        }

        gameObject.SetActive(false);
    }

    private void ProcessClick(Vector2 position)
    {
        SelectionManager.instance.SelectElement(this);

        InputProcessor.instance.onClickRelease += ReleaseClick;
        InputProcessor.instance.onProcessClick -= ProcessClick;
    }

    private void ReleaseClick(Vector2 position, float duration, float distance)
    {
        lerpValue = 0;
        selected = false;
        targetposition = initialPosition;
        targetColorMultiplier = 1;
        InputProcessor.instance.onClickRelease -= ReleaseClick;
    }
}

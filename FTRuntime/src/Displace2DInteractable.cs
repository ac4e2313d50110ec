using UnityEngine;
public class Displace2DInteractable : DragInteractable
{
    [SerializeField] private Transform startCable;

    [SerializeField] private Transform target;

    private bool isFinished;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
    }

    protected override void Update()
    {
        base.Update();

        if (IsInteracting && !isFinished)
        {
            Vector2 fdsa = InputProcessor.instance.GetDeltaPosition() / (Screen.width * 2);

            Vector3 currentPosition = transform.localPosition;

            transform.localPosition = new Vector3(-0.0335f, Mathf.Clamp(currentPosition.y - fdsa.x, -0.0737f, 0.0556f), Mathf.Clamp(currentPosition.z + fdsa.y, -0.1041f, 0.1184f));

            Quaternion referenz = Quaternion.LookRotation(startCable.position - transform.position);

            transform.rotation = referenz;

            float fghj = transform.localEulerAngles.x;
            transform.localEulerAngles = new Vector3(180 - fghj, -90, 180);



            Vector3 fghjk = (transform.position - startCable.position) - (transform.position - startCable.position).x * Vector3.right;

            Quaternion referenz2 = Quaternion.LookRotation(fghjk);
            Quaternion referenz3 = Quaternion.LookRotation(-fghjk);

            startCable.localEulerAngles = new Vector3(-fghj, 0, 0);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);

        Ray ray = Camera.main.ScreenPointToRay(position);

        RaycastHit[] hits = Physics.RaycastAll(transform.position - ray.direction, ray.direction);

        foreach(RaycastHit hit in hits) {
            if(hit.transform == target) {
                isFinished = true;
                transform.position = target.position;

                Quaternion referenz = Quaternion.LookRotation(startCable.position - transform.position);

                transform.rotation = referenz;

                transform.localEulerAngles += Vector3.up * 180 - transform.localEulerAngles.x * Vector3.right * 2;

                Vector3 fghjk = (transform.position - startCable.position) - (transform.position - startCable.position).x * Vector3.right;

                Quaternion referenz2 = Quaternion.LookRotation(fghjk);
                Quaternion referenz3 = Quaternion.LookRotation(-fghjk);

                startCable.localEulerAngles = new Vector3(transform.localEulerAngles.x, -90, 0);
            }
        }
    }

    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }
}

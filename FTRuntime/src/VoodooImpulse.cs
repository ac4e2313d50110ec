/*
 * Drives a hanging doll. Its rope sways in repeated random shakes, and while the player is zoomed
 * in on the hanging node each click punches the rope, one punch at a time. After
 * clicksBeforeFalling clicks the doll falls, the camera moves to the floor node, VoodooDollPuzzle1
 * is told, and the hook becomes usable. Picking up the hook enables the needle's collider.
 * ExplodeVoodoo then shakes the doll and swaps in the burst model.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class VoodooImpulse : InteractableBase
{
    [SerializeField] private Animator anim;
    private int clicks;
    [SerializeField] private GameObject hangingDoll;
    [SerializeField] private GameObject voodooDollNodeHang;
    [SerializeField] private GameObject voodooDollNode;

    [SerializeField] private PickUpInteractable hook;
    [SerializeField] private PlaceInteractable needle;

    [SerializeField] private int clicksBeforeFalling = 5;

    [SerializeField] private Transform rope;
    [SerializeField] private Transform voodooCenterJoint;
    [SerializeField] private Transform voodooOpen;
    [SerializeField] private Transform voodooDoll;

    private bool allowClicks;
    private bool hasFallen;
    /// <summary>
    /// Current sway tween; it is killed on the first punch, and nothing in this class restarts the
    /// sway afterwards.
    /// </summary>
    private Tween randomRot;

    private Tween voodooImpact;

    public Vector3 punchForce = new Vector3(-3, 0, 0);
    public float duration = 1.5f;
    public int vibrato = 3;
    public float eleasticity = 0.2f;
    [SerializeField] private AnimationCurve voodooCurve;
    [SerializeField] private SimpleAudioEvent voodooFall, voodooExplode;
    private AudioSource myAudio;
    private Vector3 originalVoodooRotation;

    [SerializeField] private GameObject explodeFX;

    private bool isPunched;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        voodooDollNodeHang.GetComponent<CameraNode>().onNodeSelected += SetZoomedIn;
        TweenRope();
        myAudio = GetComponent<AudioSource>();
        // Rotation that the rope's parent is put back to when the doll falls.
        originalVoodooRotation = rope.parent.eulerAngles;
        needle.GetComponent<Collider>().enabled = false;
    }

    private void TweenRope()
    {
        if (hasFallen) return;

        // Each shake lasts 2 seconds with a fresh random strength, and while clicks are below the
        // limit it chains into the next shake.
        randomRot = rope.parent.DOShakeRotation(2,
            new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.5f, 0.5f)), 2, 75);
        if (clicks < clicksBeforeFalling)
            randomRot.OnComplete(TweenRope);
    }

    public void SetZoomedIn(bool isSelected, CameraNode node)
    {
        allowClicks = isSelected;
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // isPunched blocks clicks until the current punch tween completes through PunchVoodooDone,
        // so clicks made during a punch are not counted.
        if (allowClicks && !isPunched)
        {
            isPunched = true;
            
            myInteractAudio.Play(myAudio);
            randomRot.Kill();
            anim.enabled = false;
            voodooImpact = rope.parent.DOPunchRotation(punchForce, duration, vibrato, eleasticity).SetEase(Ease.InQuint)
                .OnComplete(PunchVoodooDone);
            clicks++;
            // With the default of 5, the fifth counted punch kills every tween on the rope parent,
            // including the punch just started, so PunchVoodooDone does not run and isPunched
            // stays true.
            if (clicks >= clicksBeforeFalling)
            {
                rope.parent.DOKill();
                rope.parent.eulerAngles = originalVoodooRotation;
                Complete();
            }
        }
    }

    private void PunchVoodooDone()
    {
        isPunched = false;
    }

    /// <summary>
    /// With saveFile true the camera is not moved to the fallen node and the puzzle, whose load steps
    /// restore the fall, is not told; the rest of the fall runs the same way.
    /// </summary>
    public void Complete(bool saveFile = false)
    {
        hasFallen = true;
        allowClicks = false;
        anim.enabled = true;
        anim.SetTrigger("Fall2");
        StartCoroutine(EnableFallenVoodooDoll(saveFile));
        GetComponent<SphereCollider>().enabled = false;
    }

    /// <summary>
    /// Waits 0.75 seconds before the fall sound and 0.1 seconds more before notifying the scene's
    /// VoodooDollPuzzle1 (outside a load), which must exist for FindObjectOfType to return it.
    /// </summary>
    IEnumerator EnableFallenVoodooDoll(bool saveFile = false)
    {
        if (!saveFile) CameraManager3D.instance.SetCameraNode(voodooDollNode.GetComponent<CameraNode>());

        needle.GetComponent<Collider>().enabled = false;

        yield return new WaitForSeconds(0.75f);
        voodooFall.Play(myAudio);
        yield return new WaitForSeconds(0.1f);
        if (!saveFile) FindObjectOfType<VoodooDollPuzzle1>().VoodooDollHasFallen();
        voodooDollNode.SetActive(true);
        // DisableNode unsubscribes itself, so the hanging node is hidden only on the first
        // selection of the fallen node.
        voodooDollNode.GetComponent<CameraNode>().onNodeSelected += DisableNode;
        GetComponent<Collider>().enabled = false;
        hook.enabled = true;
        hook.onInteractableComplete += PickedUpHook;
    }

    private void PickedUpHook(bool selected, InteractableBase interactable)
    {
        needle.GetComponent<Collider>().enabled = true;
    }

    private void DisableNode(bool selected, CameraNode node)
    {
        voodooDollNodeHang.SetActive(false);
        voodooDollNode.GetComponent<CameraNode>().onNodeSelected -= DisableNode;
    }

    /// <summary>
    /// The first shake pair runs together for one second and the second pair is appended after it;
    /// OnComplete is set on the whole sequence, so SwapModel runs after about two seconds.
    /// </summary>
    public void ExplodeVoodoo()
    {
        voodooExplode.Play(myAudio);
        anim.enabled = false;
        needle.transform.DOLocalMoveY(-0.035f, 0.3f).SetEase(Ease.OutBounce);
        Sequence s = DOTween.Sequence();
        s.SetEase(voodooCurve);
        s.Join(voodooCenterJoint.DOShakePosition(1, 0.004f, 7, 90, false, false));
        s.Join(voodooCenterJoint.DOShakeRotation(1, 1, 15, 90));
        s.Append(voodooCenterJoint.DOShakePosition(1, 0.004f, 10, 90, false, false)).OnComplete(SwapModel);
        s.Join(voodooCenterJoint.DOShakeRotation(1, 1, 15, 90));
    }

    public void SwapModel()
    {
        CameraShake.instance.AddTrauma(1);
        voodooOpen.transform.localScale = Vector3.one * 1.418299f;
        needle.transform.SetParent(voodooOpen);
        voodooDoll.gameObject.SetActive(false);
        voodooOpen.gameObject.SetActive(true);
        explodeFX.SetActive(true);
    }
}

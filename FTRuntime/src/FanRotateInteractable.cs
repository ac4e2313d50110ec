/*
 * Runs the fan that starts once the part is placed. The fan spins up in Update, plays a start
 * sound and then a loop, turns on its LED and the mouse, and later blows away the paper hiding the
 * key and dia. StartFan is the live path: it hooks the base camera node, and the first event from
 * that node starts BlowPaper and hooks the paper node. Selecting the paper node enables the two
 * pickups. DoneFan is the load path and sets the same end state directly; its activated flag keeps
 * BlowPaper from running afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class FanRotateInteractable : InteractableBase
{
    [SerializeField] private Transform botPeekholeTransform;
    [SerializeField] private Transform topPeekholeTransform;
    [SerializeField] private SimpleAudioEvent fanLoop;
    [SerializeField] private Animator peekholeAnimator;
    private bool peekholeOpened;
    [SerializeField] private GameObject mouse;
    [SerializeField] private MeshRenderer led;
    [SerializeField] private Material onMaterial;
    [SerializeField] private bool demoMode;
    [SerializeField] private PickUpInteractable key;
    [SerializeField] private Animator paper;
    [SerializeField] private PickUpInteractable dia;
    [SerializeField] private CameraNode paperNode;

    private bool activated;
    public GameObject trails;
    private AudioSource myAudio;
    /// <summary>
    /// Spin speed in degrees per second. It starts negative, so the fan only begins turning after a
    /// delay.
    /// </summary>
    private float speed = -150;
    private float scaleFactor = 100;
    [SerializeField] private GameObject FX;
    [SerializeField] private SimpleAudioEvent paperRustle;
    [SerializeField] private AudioSource paperAudio;
    [SerializeField] private LocalizedString fanText;
    private int idVersion;
    private bool fromLoad = false;
    protected override void Start()
    {
        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }
        base.Start();
    }

    public void StartFan()
    {
        myAudio = GetComponent<AudioSource>();
        led.material = onMaterial;
        led.material.EnableKeyword("_EMISSION");

        ComputerPuzzle.instance.SetScreenText(fanText.ToString());
        StartCoroutine(startFanNoise());
        mouse.SetActive(true);
        mouse.GetComponent<MouseAnimations>().RandomMouseMove();

        // CameraZoomedOut runs on the base node's next selection event and then removes itself.
        CameraManager.instance.baseNode.onNodeSelected += CameraZoomedOut;
    }

    public void DoneFan(bool DoAnims = true)
    {
        // Marks a restored fan so Update does not turn on the blowing effect.
        fromLoad = true;
        myAudio = GetComponent<AudioSource>();
        led.material = onMaterial;
        led.material.EnableKeyword("_EMISSION");

        StartCoroutine(startFanNoise());
        mouse.SetActive(true);
        mouse.GetComponent<MouseAnimations>().RandomMouseMove();

        dia.enabled = true;
        activated = true;
        key.enabled = true;
        // An Animator speed of 100 plays clips a hundred times faster, so the paper reaches its
        // end pose almost at once.
        paper.speed = 100;
        paper.enabled = true;
        // LoadStep1 passes false and turns on only the animators that still fit the saved step.
        if (DoAnims)
        {
            key.GetComponent<Animator>().speed = 100;
            key.GetComponent<Animator>().enabled = true;
            dia.GetComponent<Animator>().speed = 100;
            dia.GetComponent<Animator>().enabled = true;
        }
        FX.GetComponent<ParticleSystem>().Stop();
        myAudio.maxDistance = 0.5f;
    }

    protected override void Update()
    {
        base.Update();
        // Speed rises by 240°/s each second up to 720°/s. Example: from −150 it reaches 0 after
        // 0.625 s, passes 300 (trails on) after 1.875 s, and reaches full speed after about 3.6 s.
        if (speed < 720)
        {
            speed += 240 * Time.deltaTime;
        }
        if (speed > 0)
        {
            transform.localEulerAngles += Vector3.forward * speed * Time.deltaTime;
        }
        // The activeSelf check makes this run only once.
        if (speed > 300 && !trails.activeSelf)
        {
            trails.SetActive(true);
            if(!fromLoad)
            {
                FX.SetActive(true);
            }
        }
    }

    public void ReduceFan()
    {
        myAudio.maxDistance = 0.5f;
    }

    IEnumerator startFanNoise()
    {
        myInteractAudio.Play(myAudio, 0);
        // Waits until the start sound has played one second on this source, then loops the fan
        // clip on the same source.
        while (myAudio.time < 1)
        {
            yield return null;
        }
        myAudio.loop = true;
        fanLoop.Play(myAudio, 0.2f);
    }

    IEnumerator BlowPaper()
    {
        TutorialManager.instance.ActivateHint("FanKey", 60f);
        // Raises the particle rate while the paper is blown away, then stops the particles two
        // seconds after the pickup animators start.
        FX.GetComponent<ParticleSystem>().emissionRate = 9;
        yield return new WaitForSeconds(1f);
        paper.enabled = true;
        paperRustle.Play(paperAudio);
        yield return new WaitForSeconds(0.2f);
        key.GetComponent<Animator>().enabled = true;
        dia.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2f);
        FX.GetComponent<ParticleSystem>().Stop();
    }

    void CameraZoomedOut(bool selected, CameraNode node)
    {
        // Runs on the first base-node event whatever its selected value. It hooks the paper node,
        // blows the paper only if the fan is not already activated, then unhooks itself.
        paperNode.onNodeSelected += LookingAtDia;
        if (!activated)
        {
            StartCoroutine(BlowPaper());
        }
        activated = true;
        CameraManager.instance.baseNode.onNodeSelected -= CameraZoomedOut;
    }

    void LookingAtDia(bool selected, CameraNode node)
    {
        // The pickups are usable only while the paper node is selected, and while they are, a key
        // pickup clears the FanKey hint.
        dia.enabled = selected;
        key.enabled = selected;
        if (selected)
        {
            key.onInteractableComplete += KeyPickedUp;
        }
        else
        {
            key.onInteractableComplete -= KeyPickedUp;
        }

        FindObjectOfType<FanPuzzle1>().ActivatedPickups(selected);
    }

    void KeyPickedUp(bool done, InteractableBase key)
    {
        TutorialManager.instance.DeactivateHint("FanKey");
    }
}

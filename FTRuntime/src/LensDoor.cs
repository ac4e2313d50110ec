/*
 * Runs a shaking door that a bee or butterfly breaks out of. StartShaking only acts while the
 * animator is disabled; it plays the creature's sound, calls TriggerBeeToLensDoor and ramps
 * animation speed from 0.3 to 1 over one second. After three seconds of shaking, the door blows
 * open when the player at the base camera node faces it. Clicking it from the lens node opens it
 * at once. BlowOpenDoor clears the active flag, so this happens only once.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LensDoor : MonoBehaviour
{
    [SerializeField] private BeeAnimations beeAnims;
    [SerializeField] private GameObject beeAnimContainer;


    Animator doorAnim;
    bool doorActive;

    float timeShaking = 0;
    public Vector3 facingVector;

    [SerializeField] private CameraNode lensNode;

    [SerializeField] private SimpleAudioEvent lensDoorShake;
    [SerializeField] private SimpleAudioEvent beeShaking;
    [SerializeField] private SimpleAudioEvent butterflyShaking;
    void Start()
    {
        facingVector = Vector3.forward;
        doorAnim = GetComponent<Animator>();
    }

    public void StartShaking()
    {
        if(!doorAnim.enabled)
        {
            // Token id 1 plays the butterfly sound; any other id plays the bee sound.
            if(GameTokenManager.instance.id == 1)
            {
                butterflyShaking.Play(GetComponent<AudioSource>(), 0);

            }
            else
            {
                beeShaking.Play(GetComponent<AudioSource>(), 0);


            }

            if(!beeAnims.enabled)
            {
                beeAnims.TriggerBeeToLensDoor();

            }
            doorAnim.enabled = true;
            doorAnim.speed = 0.3f;
            doorActive = true;
            StartCoroutine(IncreaseAnimationSpeed());

        }
    }

    void Update()
    {
        if(doorActive)
        {
            timeShaking += Time.deltaTime;

            if(timeShaking > 3 && IsPlayerSeeingDoor() && CameraManager3D.instance.currentNode == CameraManager3D.instance.baseNode)
            {
                BlowOpenDoor();
            }
        }
    }

    IEnumerator IncreaseAnimationSpeed()
    {
        float timer = 0;

        while(timer < 1)
        {
            timer += Time.deltaTime;
            doorAnim.speed = Mathf.Lerp(0.3f, 1, timer);

            yield return null;
        }
    }

    bool IsPlayerSeeingDoor()
    {
        // When -forward matches facingVector, the camera looks against the door's facing; a
        // distance under 0.8 between unit vectors means an angle under about 47 degrees.
        if(Vector3.Distance(-Camera.main.transform.forward, facingVector) < 0.8f)
        {
            return true;
        }

        return false;
    }

    private void OnMouseDown()
    {
        if (doorActive && CameraManager3D.instance.currentNode == lensNode)
        {
            CameraManager3D.instance.MoveToBaseNode();

            BlowOpenDoor();
        }


    }

    public void BlowOpenDoor(bool fromLoad = false)
    {
        doorActive = false;

        // From a load, only the active flag is cleared; sound, animation, the camera move and the
        // escape notice are skipped.
        if (!fromLoad)
        {
            GetComponent<AudioSource>().loop = false;


            lensDoorShake.Play(GetComponent<AudioSource>(), 0);
            FindObjectOfType<PrinterCodeBehaviour>().BeeEscaped();

            if (!doorAnim.enabled)
            {
                doorAnim.enabled = true;
            }

            doorAnim.SetTrigger("OpenDoor");
            CameraManager3D.instance.MoveToBaseNode();

            beeAnims.TriggerBeeToEnd();



        }
    }
}

/*
 * Runs a closing cutscene: the golden cube rises, the corrupted soul grabs it, and the camera
 * rises to reveal a code on the cube. A later call moves the camera again and activates a
 * preloaded scene. StartFillCubeBlack runs EndSequence, which awaits nested coroutines in a fixed
 * order and, partway through, starts loading the Transition scene with activation held back.
 * StartTransition must follow that, because it polls loadLevel and then lets the scene activate.
 * Camera moves tween the zoomedOut node's local position through cameraUpCurve.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DissolveCube : MonoBehaviour
{
    public GameObject goldCube;
    public SpriteRenderer goldenCubeCode;
    public Transform CSPosition;
    public Transform endShotNode;
    [SerializeField] private CameraNode zoomedOut;
    public Transform CSHand;
    public AnimationCurve cameraUpCurve;
    [SerializeField] private Volume postFXVolume;
    [SerializeField] private VLB.VolumetricLightBeam lightBeam;

    /// <summary>
    /// Makes the stand-up step in MoveCameraAndCS fire once, even though its condition stays true
    /// for the rest of the loop.
    /// </summary>
    private bool startedStandUp;

    /// <summary>
    /// Set by LoadAsync and read by TransitionToTransitionScene.
    /// </summary>
    AsyncOperation loadLevel;
    [SerializeField] private SpriteRenderer portalIMG;
    /// <summary>
    /// Keeps FadeInPortal from being started again on later frames of the transition loop.
    /// </summary>
    private bool fadingInPortal;

    [SerializeField] private Image blockCubeImg;
    [SerializeField] private SpriteRenderer handsShadowRight;
    [SerializeField] private SpriteRenderer handsShadowLeft;
    public void StartFillCubeBlack()
    {
        StartCoroutine(EndSequence());
    }

    /// <summary>
    /// Order of steps: 0.8 s pause, cube lift, 1 s, grab, 0.7 s, beam off plus shake, 1 s, load
    /// begins, camera rises, 1 s, code shown, then interaction restored.
    /// </summary>
    IEnumerator EndSequence()
    {

        yield return new WaitForSeconds(0.8f);

        yield return LiftGoldenCube();

        yield return new WaitForSeconds(1f);
        CorruptedSoulAnims.instance.GrabCube();

        yield return new WaitForSeconds(0.7f);

        lightBeam.gameObject.SetActive(false);

        // Not awaited, so the sequence continues while the shadows fade.
        StartCoroutine(FadeShadowHands());

        CameraShake.instance.AddTrauma(4f, false);

        yield return new WaitForSeconds(1f);

        // Not awaited, so the scene load runs alongside the camera move.
        StartCoroutine(LoadAsync());

        yield return MoveCameraAndCS();

        yield return new WaitForSeconds(1f);

        yield return ShowCodeOnCube();
        // Ends the ZoomLocked mode set in LiftGoldenCube.
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
    }

    IEnumerator FadeShadowHands()
    {
        handsShadowRight.DOFade(.1f, .3f);
        handsShadowLeft.DOFade(.1f, .3f);

        yield return null;
    }

    IEnumerator LiftGoldenCube()
    {
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
        // Zoom Camera Node Out
        CameraManager.instance.SetCameraNode(zoomedOut, false, false);
        // From here until EndSequence finishes, the player stays zoom-locked.
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);

        yield return new WaitForSeconds(1.5f);


        goldCube.transform.parent.gameObject.SetActive(true);

        float timer = 0;
        

        CameraShake.instance.TraumaOverTime(.3f,.5f, 6f);

        Transform goldenCubeParent = goldCube.transform.parent;

        Vector3 startPos = goldenCubeParent.localPosition;
        // Only the height changes, to a local y of 1.068.
        Vector3 endPos = new Vector3(startPos.x, 1.068f, startPos.z);

        while (timer < 1f)
        {
            // At a rate of 0.3 per second of frame time, the lift takes about 3.3 seconds of
            // summed deltaTime, with each pass waiting about one frame.
            timer += Time.deltaTime * .3f;
            goldenCubeParent.localPosition = Vector3.Lerp(startPos, endPos, timer);

            // The parent's mesh appears once the lift passes halfway (timer above 0.5) and stays
            // on.
            if (timer > .5f && !goldenCubeParent.GetComponent<MeshRenderer>().enabled)
            {
                goldenCubeParent.GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }

        goldenCubeParent.localPosition = endPos;


        yield return new WaitForSeconds(1f);
    }

    IEnumerator MoveCameraAndCS()
    {
        yield return new WaitForSeconds(1f);

        float timer = 0;
        Vector3 startPosCamNode = zoomedOut.transform.localPosition;
        Vector3 endPosCamNode = new Vector3(-.94f, 1.845f, -0.01f);
        while (timer < 1f)
        {
            // A rate of 0.4 gives about 2.5 seconds; cameraUpCurve reshapes the progress, so the
            // node moves along the curve's easing, not at a linear pace.
            timer += Time.deltaTime * .4f;
            zoomedOut.transform.localPosition = Vector3.Lerp(startPosCamNode, endPosCamNode, cameraUpCurve.Evaluate(timer));

            // At timer 0.35, about 0.9 s in, the soul stands, the cube is reparented to CSHand so
            // it follows the hand, and the beam turned off earlier returns.
            if (timer > .35f && !startedStandUp)
            {
                startedStandUp = true;
                CorruptedSoulAnims.instance.StandUpWithCube();
                goldCube.transform.SetParent(CSHand);
                lightBeam.gameObject.SetActive(true);
            }
            
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // blockCubeImg reaches full alpha here; TransitionToTransitionScene looks for exactly
        // alpha 1 before fading it out.
        blockCubeImg.DOFade(1f, .5f);
    }

    IEnumerator ShowCodeOnCube()
    {
        goldenCubeCode.enabled = true;
        float startColorAlpha = goldenCubeCode.color.a;

        // The cube becomes interactable before the code finishes fading.
        goldCube.GetComponent<HoldGoldenInteractable>().canBeInteractedWith = true;

        float timer = 0;
        while(timer < 1f)
        {
            timer += Time.deltaTime * 1f;
            // Alpha goes from its current value to 0.1 over about one second, with the color
            // forced to white.
            goldenCubeCode.color = new Color(1, 1, 1, Mathf.Lerp(startColorAlpha, .1f, timer));

            yield return new WaitForSeconds(Time.deltaTime);
        }
        // Flicker starts only after the fade; FadeOutCode stops it.
        goldenCubeCode.GetComponent<FlickerSprite>().StartFlicker();


        yield return new WaitForSeconds(2f);
    }

    IEnumerator FadeOutCode()
    {
        goldenCubeCode.GetComponent<FlickerSprite>().StopFlicker();
        yield return new WaitForSeconds(.5f);

    }

    IEnumerator FadeInPortal()
    {
        fadingInPortal = true;

        float timer = 0;
        while(timer  < 1f)
        {
            // A rate of 0.8 brings the portal to full opacity in about 1.25 seconds.
            timer += Time.deltaTime * .8f;
            portalIMG.color = new Color(1, 1, 1, Mathf.Lerp(0, 1f, timer));
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    public void StartTransition()
    {
        StartCoroutine(TransitionToTransitionScene());
    }

    IEnumerator TransitionToTransitionScene()
    {
        // Not awaited, so the flicker stops while the camera starts moving.
        StartCoroutine(FadeOutCode());

        float timer = 0f;
        Vector3 startPosCamNode = zoomedOut.transform.localPosition;
        Vector3 endPosCamNode = new Vector3(-.08f, 1.8365f, -0.0115f);

        FindObjectOfType<InventoryVisualiser>().FadeInventory(0f, 2f);

        while(timer < 1f)
        {
            timer += Time.deltaTime * .4f;
            zoomedOut.transform.localPosition = Vector3.Lerp(startPosCamNode, endPosCamNode, cameraUpCurve.Evaluate(timer));

            // After 20% of the move, the block image fades out if it still has the full alpha set
            // in MoveCameraAndCS.
            if(timer > .2f & blockCubeImg.color.a == 1f)
            {
                blockCubeImg.DOFade(0f, .2f);

            }

            // After 60% of the move the portal fade starts; fadingInPortal prevents a second
            // start.
            if(timer > .6f && !fadingInPortal)
            {
                StartCoroutine(FadeInPortal());
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }
        zoomedOut.transform.localPosition = endPosCamNode;

        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();

        // While allowSceneActivation is false, Unity holds progress at 0.9, so this waits until
        // the scene has loaded and only needs permission.
        while (loadLevel.progress < 0.9f)
        {
            yield return null;
        }

        loadLevel.allowSceneActivation = true;
    }

    IEnumerator LoadAsync()
    {
        // Low background priority spreads the load over more frames while the cutscene plays.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        loadLevel = SceneManager.LoadSceneAsync("Transition");
        // Holds the loaded scene until TransitionToTransitionScene allows activation.
        loadLevel.allowSceneActivation = false;

        yield return null;
    }
}

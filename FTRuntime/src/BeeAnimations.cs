/*
 * Drives a bee, or a butterfly when the game token id is 1, through a click-driven chain of
 * movement animations and an ending glow-and-dissolve sequence. Clicks arrive through Interact,
 * which calls ClickBee. ClickBee advances currentAnim and fires the matching Move trigger on the
 * movement animator. Public methods such as PlayLanding, PlayFly and PlayLandingStatic set the
 * flight bools on the model animator and fade the flight sound. Interaction is switched off on
 * each click and back on by PlayLanding or BeeLandedStainedGlass. Once the bee has landed on the
 * stained glass, the next click runs EndPuzzleOpen, which chains GlowBee and DissolveBee and then
 * opens the stained-glass puzzle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using TMPro;

public class BeeAnimations : InteractableBase
{
    /// <summary>
    /// Step counter for the movement animator's Move triggers. It starts at 1, so the first
    /// ClickBee fires "Move2". PlaySecondBeeAnimation jumps it to 4, and step 6 has separate bee
    /// and butterfly triggers and also reverses the hatch.
    /// </summary>
    int currentAnim = 1;

    [SerializeField] Animator beeMovementAnimator;

    [SerializeField] Animator beeAnimator; //Can be bee OR butterfly animator

    [SerializeField] Renderer beeModel;

    [SerializeField] Animator butterflyAnimator;

    [SerializeField] AnimationInteractable beeHatch;

    /// <summary>
    /// Set when the bee lands on the stained glass; from then on ClickBee starts the ending instead
    /// of the next Move step.
    /// </summary>
    bool beeAtStainedGlas;
    /// <summary>
    /// Guards the ending so EndPuzzleOpen does its work only once; it is checked both in ClickBee
    /// and at the top of the coroutine.
    /// </summary>
    bool beeAtStainedGlasComplete;

    /// <summary>
    /// Set by TriggerBeeToEnd; keeps PlayLanding from re-enabling the click collider once the bee
    /// is at the end.
    /// </summary>
    bool beeIsAtEnd;

    [SerializeField] Renderer stainedGlassHelipad;
    [SerializeField] Transform stainedGlass;
    [SerializeField] SpriteRenderer finalBeeShadow;
    [SerializeField] SpriteRenderer finalBeeLightUp;
    [SerializeField] SpriteRenderer finalBeeCircle;

    [SerializeField] Sprite beeShadowSprite;
    [SerializeField] Sprite butterflyShadowSprite;

    [SerializeField] Renderer butterflyWings;
    [SerializeField] Renderer butterflyModel;

    [SerializeField] GameObject shadow;
    [SerializeField] SpriteMask shadowMask;

    bool isButterfly;

    [SerializeField] ParticleSystem emberFX;

    public AnimationCurve beeScaleCurve;

    public AnimationCurve blinkCurve;

    [SerializeField] SimpleAudioEvent beeSound;
    [SerializeField] SimpleAudioEvent butterflySound;

    [SerializeField] SimpleAudioEvent beeSoundStartGlowing;
    [SerializeField] SimpleAudioEvent butterflySoundStartGlowing;

    [SerializeField] SimpleAudioEvent beeSoundGlowing;
    [SerializeField] SimpleAudioEvent butterflySoundGlowing;

    [SerializeField] SimpleAudioEvent beeSoundTimeTravel;
    [SerializeField] SimpleAudioEvent butterflySoundTimeTravel;


    /// <summary>
    /// Flight loop source, the first AudioSource; faded up when flying and down when landing.
    /// </summary>
    AudioSource myAudio;
    AudioSource myOtherAudio;

    protected override void Start()
    {
        base.Start();

        myAudio = GetComponent<AudioSource>();

        // Needs at least two AudioSource components on this object; EndPuzzleOpen also reads a
        // third at index 2.
        myOtherAudio = GetComponents<AudioSource>()[1];

        // Token id 1 selects the butterfly and any other id keeps the bee; the flight sound starts
        // on myAudio in both cases.
        if(GameTokenManager.instance.id == 1){ //Butterfly

            butterflySound.Play(myAudio);

            SetButterfly();
        }

        else{ //Bee

            beeSound.Play(myAudio);

        }
    }

    public void OnPrinter()
    {
        // Looks the printer up by type on every call, so a PrinterCodeBehaviour must exist in the
        // scene when this runs.
        FindObjectOfType<PrinterCodeBehaviour>().BeeLanded();
    }

    public void AwayFromPrinter()
    {
        FindObjectOfType<PrinterCodeBehaviour>().BeeDeparted();
    }

    void SetButterfly()
    {
        beeAnimator.gameObject.SetActive(false);
        butterflyAnimator.gameObject.SetActive(true);

        // After this swap, every later SetBool and SetTrigger on beeAnimator drives the butterfly.
        beeAnimator = butterflyAnimator;

        // The end shadow and the shadow mask both take the butterfly outline so the silhouette
        // matches the creature.
        finalBeeShadow.sprite = butterflyShadowSprite;
        shadowMask.sprite = butterflyShadowSprite;

        isButterfly = true; 
    }

    public void PlayLanding(){

        // Re-arms clicking after a movement step lands; the collider stays off once
        // TriggerBeeToEnd has set beeIsAtEnd.
        canBeInteractedWith = true;

        if(!beeIsAtEnd){
            GetComponent<BoxCollider>().enabled = true;
        }

        // Fades the flight loop to silence over 0.5 s while landing; PlayFly fades it back to
        // full.
        myAudio.DOFade(0, 0.5f);

        beeAnimator.SetBool("takeoff", false);
        beeAnimator.SetBool("fly", false);
        beeAnimator.SetBool("landing", true);
    }

    public void PlayFly(){

        myAudio.DOFade(1, 0.5f);

        beeAnimator.SetBool("landing", false);
        beeAnimator.SetBool("takeoff", true);
        beeAnimator.SetBool("fly", true);
        beeAnimator.SetBool("flyinplace", false);
    }

    public void PlayWalk(){

        beeAnimator.SetBool("idle", false);
        beeAnimator.SetBool("walk", true);
    }


    /// <summary>
    /// Shows the model and restarts the movement animator after DisableBee, then jumps to step 4 so
    /// the next click fires "Move5".
    /// </summary>
    public void PlaySecondBeeAnimation(){

        beeMovementAnimator.enabled = true;

        if(isButterfly){
            butterflyModel.enabled = true;
            butterflyWings.enabled = true;
        }
        else{
            beeModel.enabled = true;
        }

        currentAnim = 4;

        beeMovementAnimator.SetTrigger("Move" + currentAnim.ToString());
    }

    public void PlayLandingStatic(){

        myAudio.DOFade(0, 0.5f);

        // Only the sixth step lands by the hatch; 1.5 s later the hatch is set to reverse.
        if(currentAnim == 6){

            StartCoroutine(HatchEnableReverse());
        }

        beeAnimator.SetBool("takeoff", false);
        beeAnimator.SetBool("fly", false);
        beeAnimator.SetBool("landing", true);
        beeAnimator.SetBool("landingstatic", true);
    }

    IEnumerator HatchEnableReverse(){

        yield return new WaitForSeconds(1.5f);

        beeHatch.EnableReverse();
    }

    public void PlayFlyInPlace(){

        beeAnimator.SetBool("idle", false);
        beeAnimator.SetBool("takeoff", true);
        beeAnimator.SetBool("landing", false);
    }

    public void ClickBee(){

        // Interaction and the collider go off at once so repeated clicks can't skip steps;
        // PlayLanding turns them back on when the step lands.
        canBeInteractedWith = false;

        if(!beeAtStainedGlas){

            currentAnim += 1;

            GetComponent<BoxCollider>().enabled = false;

            // Step 6 uses a different trigger for the butterfly; every other step fires "Move"
            // plus the number, e.g. currentAnim 3 gives "Move3".
            if(currentAnim == 6){

                if(isButterfly){
                    beeMovementAnimator.SetTrigger("Move6_Butterfly");
                }
                else{
                    beeMovementAnimator.SetTrigger("Move6");
                }
            }

            else{

                beeMovementAnimator.SetTrigger("Move" + currentAnim.ToString());
            }
        }

        else{

            // At the stained glass a click starts the ending once; later clicks do nothing.
            if(!beeAtStainedGlasComplete){

                StartCoroutine(EndPuzzleOpen());
                

                GetComponent<BoxCollider>().enabled = false;
            }
        }
    }


    /// <summary>
    /// Hides the creature and freezes its movement until PlaySecondBeeAnimation or one of the
    /// Trigger methods shows it again.
    /// </summary>
    public void DisableBee(){

        myAudio.DOFade(0, 0.5f);

        beeMovementAnimator.enabled = false;
        GetComponent<BoxCollider>().enabled = false;

        shadow.SetActive(false);

        if(isButterfly){
            butterflyModel.enabled = false;
            butterflyWings.enabled = false;
        }
        else{
            beeModel.enabled = false;
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        Debug.Log("Bee");

        // Clicks count only when the camera is away from its base node and no step is in progress.
        if(CameraManager3D.instance.currentNode != CameraManager3D.instance.baseNode && canBeInteractedWith){

            ClickBee();
        }
    }

    public void TriggerBeeToLensDoor(){

        beeMovementAnimator.enabled = true;

        if(isButterfly){
            butterflyModel.enabled = true;
            butterflyWings.enabled = true;
        }
        else{
            beeModel.enabled = true;
        }

        myAudio.DOFade(0, 0.5f);

        beeMovementAnimator.SetTrigger("MoveToLensDoor");
    }


    public void TriggerBeeToEnd(){

        beeMovementAnimator.enabled = true;

        if(isButterfly){
            butterflyModel.enabled = true;
            butterflyWings.enabled = true;
        }
        else{
            beeModel.enabled = true;
        }

        beeMovementAnimator.SetTrigger("BeeEnd");
        // Besides the movement trigger, the model animator starts its lens-door animation;
        // beeIsAtEnd then keeps later landings from re-enabling clicks.
        beeAnimator.SetTrigger("startLensDoor");

        beeIsAtEnd = true;
    }


    public void BeeLandedStainedGlass(){

        // Reopens clicking at the glass; beeAtStainedGlas routes the next ClickBee to the ending.
        canBeInteractedWith = true;
        GetComponent<BoxCollider>().enabled = true;

        myAudio.DOFade(0, 0.5f);
 
        beeAtStainedGlas = true;

        beeAnimator.SetBool("landingstatic", true);
    }



    /// <summary>
    /// Ending sequence: new music and a camera shake come first. After 0.1 s the glow sound fades
    /// in on the third AudioSource while GlowBee runs for about 1.25 s. The start-glowing sound
    /// then plays on the flight source, and DissolveBee flashes and flickers. Finally the glow
    /// sound fades out and the puzzle opens.
    /// </summary>
    IEnumerator EndPuzzleOpen(){

        if(beeAtStainedGlasComplete){ 

            yield break;
        }

        stainedGlass.GetComponent<StainedGlassPuzzle>().PlayNewMusic();

        beeAtStainedGlasComplete = true;

        CameraShake.instance.TraumaOverTime(0.5f, 0.2f, 5);

        yield return new WaitForSeconds(0.1f);

        myAudio.loop = false;

        AudioSource glowAudio = GetComponents<AudioSource>()[2];

        if(GameTokenManager.instance.id == 1){

            butterflySoundGlowing.Play(glowAudio);
        }
        else{

            beeSoundGlowing.Play(glowAudio);
        }

        // Volume is zeroed after Play so the glow sound fades in over 0.75 s instead of starting
        // at full level.
        glowAudio.volume = 0;

        glowAudio.DOFade(1, 0.75f);

        CorruptedSoulAnims.instance.FadeInEndGradient();

        yield return GlowBee();

        if(GameTokenManager.instance.id == 1){

            butterflySoundStartGlowing.Play(myAudio);
        }
        else{

            beeSoundStartGlowing.Play(myAudio);
        }

        yield return DissolveBee();

        glowAudio.DOFade(0, 0.1f);

        CorruptedSoulAnims.instance.MoveToTable1();
        stainedGlass.GetComponent<StainedGlassPuzzle>().OpenAnimation();

        yield return new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// Lerps from the bee's current emission colour to a bright orange scaled by 2.5 while
    /// shrinking the shadow to nothing. Timer grows by 0.8 per second, so the glow takes about 1 /
    /// 0.8 = 1.25 s.
    /// </summary>
    IEnumerator GlowBee(){

        Color beeEmission = beeModel.material.GetColor("_EmissionColor");

        // Freezes the movement animator so the bee holds its place while glowing.
        beeMovementAnimator.enabled = false;

        // This local shadow is the third child's sprite, separate from the shadow field.
        SpriteRenderer shadow = transform.GetChild(2).GetComponent<SpriteRenderer>();
        Vector3 shadowStartScale = shadow.transform.localScale;

        float timer = 0;

        while(timer < 1){

            timer += Time.deltaTime * 0.8f;

            beeModel.material.SetColor("_EmissionColor", Color.Lerp(beeEmission, new Color(1.6f, 1.07f, 0.05f) * 2.5f, timer));
            shadow.transform.localScale = Vector3.Lerp(shadowStartScale, Vector3.zero, timer);

            // The butterfly's own wing and body materials also go from black to white × 2.5.
            if(isButterfly){
                
               butterflyWings.material.SetColor("_EmissionColor", Color.Lerp(Color.black, Color.white * 2.5f, timer));
               butterflyModel.material.SetColor("_EmissionColor", Color.Lerp(Color.black, Color.white * 2.5f, timer));
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Hides the creature by scaling the active model animator's transform to zero. It covers the
    /// change with a white flash, a camera shake and 30 embers, then lights the final sprite.
    /// </summary>
    IEnumerator DissolveBee(){

        StartCoroutine(FadeImage.instance.FlashWhite());

        beeAnimator.transform.localScale = Vector3.zero;

        CameraShake.instance.AddTrauma(2, true);

        emberFX.Emit(30);
 
        finalBeeLightUp.material.SetColor("_Color", new Color(1.6f, 1.07f, 0.05f) * 1.7f);

        finalBeeLightUp.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
    
        // Ten flickers with a random intensity, each held 0.1–0.3 s, so the flicker lasts roughly
        // 1–3 s before settling at 1.7 and holding for 1 s.
        for (int i = 0; i < 10; i++)
        {
            float intensity = UnityEngine.Random.Range(1.7f, 1.5f);
            finalBeeLightUp.material.SetColor("_Color", new Color(1.6f, 1.07f, 0.05f) * intensity);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
        }

        finalBeeLightUp.material.SetColor("_Color", new Color(1.6f, 1.07f, 0.05f) * 1.7f);
        yield return new WaitForSeconds(1f);
    }
}

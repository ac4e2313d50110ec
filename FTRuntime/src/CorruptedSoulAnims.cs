/*
 * Drives the corrupted soul character through scripted moves. Most public steps fire a path
 * trigger on CSMoveAnimator and a pose trigger on CSAnimator, often with a one-shot clip from
 * CSNoise. Both animators must therefore define matching triggers. The material methods swap
 * soulRenderer's first two slots between the base material, a fading copy and the cube-grab pair.
 * The table moves fade CSRoom out and change position in the fade's completion callback.
 * isPeekingTable pairs PeekGrabTable with StopPeekGrabTable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CorruptedSoulAnims : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the latest instance; DissolveCube reaches the character through it.
    /// </summary>
    public static CorruptedSoulAnims instance;

    [SerializeField] private Animator CSMoveAnimator;
    [SerializeField] private Animator CSAnimator;
    [SerializeField] private BoxCollider collider;
    [SerializeField] private Renderer soulRenderer;
    /// <summary>
    /// Captured once in Awake, before any swaps, so SetOriginalMaterial and the table moves can
    /// return to the starting look.
    /// </summary>
    private Material originalMaterial;
    /// <summary>
    /// Set by PeekGrabTable and cleared by StopPeekGrabTable, so a stop call with no matching peek
    /// does nothing.
    /// </summary>
    private bool isPeekingTable;

    private AudioSource myAudio;
    [SerializeField] private SimpleAudioEvent CSNoise;
    [SerializeField] private SimpleAudioEvent walkByEvent;
    [SerializeField] private SimpleAudioEvent footsteps;

    [SerializeField] private Material csMat;
    [SerializeField] private Material transparentMat;
    [SerializeField] private Material wobbleMat;
    [SerializeField] private SpriteRenderer shadow; 
    [SerializeField] private SpriteRenderer lyingShadow;
    [SerializeField] private SpriteRenderer endGradient;
    [SerializeField] private SpriteRenderer CSRoom;

    void Awake()
    {
        myAudio = GetComponent<AudioSource>();
        instance = this;
        // Reading .material gives this renderer its own material instance, and that instance is
        // what gets restored later.
        originalMaterial = soulRenderer.GetComponent<Renderer>().material;
    }

    public void CloseWalkBy()
    {
        // CSNoise needs at least five clips, because the methods here index clips 0 through 4.
        myAudio.PlayOneShot(CSNoise.clips[0]);

        CSMoveAnimator.SetTrigger("Move1");
        CSAnimator.SetTrigger("SneakWalk");
    }
    public void ClimbWall()
    {
        CSMoveAnimator.SetTrigger("Move2");
        CSAnimator.SetTrigger("Climb");

        myAudio.PlayOneShot(CSNoise.clips[4]);

        Debug.Log("Climb Wall");
    }
    public void StandInCorner()
    {
        CSMoveAnimator.SetTrigger("Move3");
        CSAnimator.SetTrigger("Idle");
        Debug.Log("Stand In Corner");
    }
    public void DeactivateStandInCorner()
    {
        CSMoveAnimator.SetTrigger("Move0");
        CSAnimator.SetTrigger("Idle");
        Debug.Log("Stop Stand In Corner");
    }
    public void ClimbWallInNiche()
    {
        CSMoveAnimator.SetTrigger("Move9");
        CSAnimator.SetTrigger("Climb");

        myAudio.PlayOneShot(CSNoise.clips[4]);


        Debug.Log("Climb Niche");
    }
    public void ClimbDown()
    {
        CSMoveAnimator.SetTrigger("Move7");
        CSAnimator.SetTrigger("SneakWalk");
        Debug.Log("Walk Chess");

        myAudio.PlayOneShot(CSNoise.clips[2]);
    }
    public void ClimbDownCoffin()
    {
        CSMoveAnimator.SetTrigger("Move10");
        CSAnimator.SetTrigger("Climb");
        Debug.Log("Climb down Chess > Chandelier");

        myAudio.PlayOneShot(CSNoise.clips[2]);
    }
    public void WalkChessToClock()
    {
        myAudio.PlayOneShot(CSNoise.clips[1]);

        CSMoveAnimator.SetTrigger("Move5");
        CSAnimator.SetTrigger("Crawl");

        Debug.Log("Crawl To Clock");
    }
    public void PeekCoffin()
    {
        myAudio.PlayOneShot(CSNoise.clips[3]);

        CSMoveAnimator.SetTrigger("Move4");
        CSAnimator.SetTrigger("Idle");
        Debug.Log("Peek Coffin");
    }
    public void StopPeekCoffin()
    {
        myAudio.PlayOneShot(CSNoise.clips[2]);

        CSMoveAnimator.SetTrigger("Move8");
        CSAnimator.SetTrigger("Idle");
        Debug.Log("Stop Peek Coffin");
    }
    public void PeekGrabTable()
    {
        // Raised before the shake and triggers so StopPeekGrabTable knows a peek is in progress.
        isPeekingTable = true;
        CameraShake.instance.TraumaOverTime(1f, 1f, 6f);

        CSMoveAnimator.SetTrigger("Move6");
        CSAnimator.SetTrigger("PeekCube");
        // The collider turns on only 12 seconds after the peek starts; StopPeekGrabTable turns it
        // off.
        Invoke(nameof(EnableCollider), 12f);
        Debug.Log("Peek at Table");
    }
    public void EnableCollider()
    {
        collider.enabled = true;
    }
    public void FadeOutCS()
    {
        // A fresh copy is faded so the shared csMat stays at full alpha, which FadeInCS relies on
        // when it puts csMat back.
        Material transMat = new Material(csMat);
        Material[] mats = soulRenderer.materials;
        // Slots 0 and 1 get the same copy, so the renderer needs at least two material slots.
        mats[0] = transMat;
        mats[1] = transMat;
        // Writing the edited array back is what applies it; changing the returned array alone
        // leaves the renderer unchanged.
        soulRenderer.materials = mats;

        transMat.DOFade(0f, .3f);

        // Body and both shadows fade to zero together over 0.3 seconds.
        shadow.DOFade(0f, .3f);
        lyingShadow.DOFade(0f, .3f);
    }
    public void FadeInCS()
    {
        // There is no tween back in: the opaque csMat replaces the faded copy at once.
        Material[] mats = soulRenderer.materials;
        mats[0] = csMat;
        mats[1] = csMat;
        soulRenderer.materials = mats;
    }
    public void StopPeekGrabTable()
    {
        // Guard keeps repeated or unpaired stop calls from shaking the camera or firing
        // StopPeekCube.
        if (!isPeekingTable) return;

        isPeekingTable = false;
        collider.enabled = false;
        CameraShake.instance.TraumaOverTime(1f, 1f, 6f);

        CSAnimator.SetTrigger("StopPeekCube");

        Debug.Log("Stop Peek Table");

    }
    #region MOVE BY SAVE FILE
    public void MoveToTable1()
    {
        soulRenderer.material = originalMaterial;

        // The room fades out over 1 second, then FadeInTable1 moves the character and fades the
        // room back in.
        CSRoom.DOFade(0f, 1f).OnComplete(FadeInTable1);
    }
    public void MoveToTable1Save()
    {
        soulRenderer.material = originalMaterial;
        // Same fade-out, but with no callback: EndMove1 never fires and CSRoom is left at zero
        // alpha.
        CSRoom.DOFade(0f, 1f);
    }

    void FadeInTable1()
    {
        CSMoveAnimator.SetTrigger("EndMove1");
        CSRoom.DOFade(1f, 1f);
        CSAnimator.SetTrigger("Idle");
        Debug.Log("Move To Table 1");
    }
    public void FadeInEndGradient()
    {
        endGradient.DOFade(1f, 3f);
    }
    public void MoveToTable2()
    {
        CSRoom.DOFade(0f, 1f).OnComplete(FadeInTable2);
    }

    void FadeInTable2()
    {
        CSMoveAnimator.SetTrigger("EndMove2");
        CSAnimator.SetTrigger("Kneel");
        Debug.Log("Move To Table 2");

        CSRoom.DOFade(1f, 1f);

        // Footsteps start as the room begins to fade back in.
        StartCoroutine(Footstep());
    }
    public void MoveToTable3()
    {
        CSRoom.DOFade(0f, 1f).OnComplete(FadeInTable3);
    }

    void FadeInTable3()
    {
        CSMoveAnimator.SetTrigger("EndMove3");
        Debug.Log("Move To Table 3");

        CSRoom.DOFade(1f, 1f);

        StartCoroutine(Footstep());
    }

    /// <summary>
    /// Plays three footsteps, each after a random 0.3–0.5 second wait, so together they span about
    /// 0.9 to 1.5 seconds.
    /// </summary>
    IEnumerator Footstep()
    {
        yield return new WaitForSeconds(Random.Range(.3f, .5f));
        footsteps.Play(myAudio, 0f);
        yield return new WaitForSeconds(Random.Range(.3f, .5f));
        footsteps.Play(myAudio, 0);
        yield return new WaitForSeconds(Random.Range(.3f, .5f));
        footsteps.Play(myAudio, 0);
    }
    #endregion

    public void Idle()
    {
        CSAnimator.SetTrigger("Idle");
    }
    public void Kneel()
    {
        CSAnimator.SetTrigger("Kneel");
    }

    /// <summary>
    /// Transparent body in slot 0 and wobble in slot 1 while holding the cube; DissolveCube calls
    /// this during its end sequence.
    /// </summary>
    public void GrabCube()
    {
        Material[] mats = soulRenderer.materials;
        mats[0] = transparentMat;
        mats[1] = wobbleMat;
        soulRenderer.materials = mats;

        CSMoveAnimator.SetTrigger("EndMove4");
        CSAnimator.SetTrigger("GrabCube");
        Debug.Log("Grab Cube");
    }
    public void StandUpWithCube()
    {
        // Fades out over 3 seconds the gradient that FadeInEndGradient brought in.
        endGradient.DOFade(0f, 3f);
        CSAnimator.SetTrigger("StandUpWithCube");
        Debug.Log("Standup With Cube");
    }
    public void SetOriginalMaterial()
    {
        soulRenderer.material = originalMaterial;
    }
}

/*
 * Controls a mouse character through a singleton that other code calls to set its animator state
 * flags, step it through numbered movement triggers, and start its random movement sequence.
 * Update plays an animal noise at random intervals of 15 to 120 seconds. The noise is skipped
 * while the peekhole camera node is selected, which the ZoomedIn handler tracks through the node's
 * selection event.
 */
using UnityEngine;

public class MouseAnimations : MonoBehaviour
{
    public static MouseAnimations instance;

    [SerializeField] Animator mouseMovementAnimator;
    [SerializeField] Animator mouseAnimator;
    
    int currentAnim = 0;

    [SerializeField] GameObject oldMug;
    [SerializeField] GameObject newNode;
    
    //Sound Stuff
    [SerializeField] AudioEvent animalNoise;
    [SerializeField] AudioEvent jumpNoise;

    AudioSource myAudio;

    float currentDelay;
    float timer;

    [SerializeField] CameraNode peekholeZoomed;
    [SerializeField] CameraNode switchNode;
    bool zoomedIn;

    int manualClickAmount;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        myAudio = transform.GetChild(0).GetComponent<AudioSource>();

        currentDelay = Random.Range(15f, 120f);

        peekholeZoomed.onNodeSelected += ZoomedIn;
    }

    void ZoomedIn(bool selected, CameraNode node)
    {
        zoomedIn = selected;
    }

    private void Update()
    {
        timer += Time.deltaTime;

        if(timer > currentDelay)
        {
            //play sound
            if(!zoomedIn)
            {
                animalNoise.Play(myAudio);
            }

            // The timer and delay reset even when the sound was skipped, so a noise missed while
            // zoomed in is not replayed.
            timer = 0;
            currentDelay = Random.Range(15f, 120f);
        }
    }

    /// <summary>
    /// Only the flags named here are written; "jumping" and "eating" keep their previous values.
    /// </summary>
    public void PlayIdle()
    {
        mouseAnimator.SetBool("running", false);
        mouseAnimator.SetBool("walking", false);
        mouseAnimator.SetBool("idling", true);
    }

    public void PlayWalk()
    {
        mouseAnimator.SetBool("idling", false);
        mouseAnimator.SetBool("jumping", false);
        mouseAnimator.SetBool("running", false);
        mouseAnimator.SetBool("walking", true);
    }

    public void PlayRun()
    {
        mouseAnimator.SetBool("idling", false);
        mouseAnimator.SetBool("jumping", false);
        mouseAnimator.SetBool("walking", false);
        mouseAnimator.SetBool("running", true);
    }

    public void PlayEat()
    {
        mouseAnimator.SetBool("idling", false);
        mouseAnimator.SetBool("running", false);
        mouseAnimator.SetBool("eating", true);
    }

    public void PlayJump()
    {
        mouseAnimator.SetBool("idling", false);
        mouseAnimator.SetBool("running", false);
        mouseAnimator.SetBool("eating", false);
        mouseAnimator.SetBool("jumping", true);
        jumpNoise.Play(myAudio);
    }

    public void ClickNewMouse(bool manualClick = false)
    {
        // Manual clicks count only while the step, before the increment below, is 2 or 4.
        if(currentAnim == 2 || currentAnim == 4)
        {
            if(manualClick)
            manualClickAmount++;
        }

        // Checked on every call, so the achievement call repeats for as long as the count stays at
        // 2.
        if(manualClickAmount == 2 && AchievementManager.instance != null)
        AchievementManager.instance.Level13DAchievement6();

        currentAnim += 1;

        // The switch node's collider is off only while the mouse is at step 2.
        if(currentAnim == 2)
        {
            switchNode.GetComponent<Collider>().enabled = false;
        }
        else
        {
            switchNode.GetComponent<Collider>().enabled = true;
        }

        // For example, moving from step 2 to step 3 fires the trigger "MoveNew3".
        mouseMovementAnimator.SetTrigger("MoveNew" + currentAnim); 
       
        animalNoise.Play(myAudio);
    }

    public void RandomMouseMove()
    {
        mouseMovementAnimator.SetTrigger("StartMouseSequence");
    }

}

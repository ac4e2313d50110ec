/*
 * Sets a bee's flight-state bools on the model animator, or a butterfly's after SetButterfly, and
 * fires the fourth Move trigger on the movement animator, with no clicks, audio or colliders.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BeeLakeAnimations : MonoBehaviour
{
    int currentAnim = 1;

    [SerializeField] Animator beeMovementAnimator;

    [SerializeField] Animator beeAnimator; //Can be bee OR butterfly animator

    

    [SerializeField] Animator butterflyAnimator;

    void SetButterfly()
    {
        beeAnimator.gameObject.SetActive(false);
        butterflyAnimator.gameObject.SetActive(true);

        // After the swap, every Play method drives the butterfly animator instead.
        beeAnimator = butterflyAnimator;

    }

    public void PlayLanding(){

        beeAnimator.SetBool("takeoff", false);
        beeAnimator.SetBool("fly", false);
        beeAnimator.SetBool("landing", true);
    }

    public void PlayFly(){

        beeAnimator.SetBool("landing", false);
        beeAnimator.SetBool("takeoff", true);
        beeAnimator.SetBool("fly", true);
        beeAnimator.SetBool("flyinplace", false);
    }

    public void PlayWalk(){

        beeAnimator.SetBool("idle", false);
        beeAnimator.SetBool("walk", true);
    }


    public void PlaySecondBeeAnimation(){

        // Sets the step to 4, so the movement animator receives "Move4".
        currentAnim = 4;

        beeMovementAnimator.SetTrigger("Move" + currentAnim.ToString());
    }

    public void PlayFlyInPlace(){

        beeAnimator.SetBool("idle", false);
        beeAnimator.SetBool("takeoff", true);
        beeAnimator.SetBool("landing", false);
    }

    
}

/*
 * Runs the menu's ambient animation. After a 3 s delay, a bee or a butterfly, picked by coin flip,
 * crosses the screen from one side to the other with its sound faded in. The loop then waits 5–20
 * s and picks again. RandomAnim starts one flight at a time and waits for it. MoveBee and
 * MoveButterfly clear their coroutine handle when done, which lets the next flight start.
 * StopBeeButterflyAnim stops the loop, fades images and sounds out over 0.5 s, then deactivates
 * both creatures.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BeeButterflyMainMenu : MonoBehaviour
{
    [SerializeField] GameObject bee;
    [SerializeField] GameObject butterfly;
    /// <summary>
    /// A non-null handle means that flight is in progress; the Move coroutines reset it to null at
    /// their end.
    /// </summary>
    Coroutine beeFlySequence;
    Coroutine butterflySequence;
    Coroutine beeButterflyAnim;
    /// <summary>
    /// Set once and never cleared, so the bounce loop is started at most once; it runs until active
    /// turns false.
    /// </summary>
    Coroutine beeBounce;

    /// <summary>
    /// Loop condition for the bounce coroutines; true from the end of RandomAnim's first delay
    /// until DisableAnimals.
    /// </summary>
    bool active;

    private void Start()
    {
        beeButterflyAnim = StartCoroutine(RandomAnim());
    }

    public void StopBeeButterflyAnim()
    {
        if(beeButterflyAnim != null)
        {
            StopCoroutine(beeButterflyAnim);
        }

        // Both fade tweens call DisableAnimals on completion, so it runs twice; the second call
        // repeats the same deactivation.
        bee.transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f).OnComplete(DisableAnimals);
        butterfly.transform.GetComponentInChildren<Image>().DOFade(0, 0.5f).OnComplete(DisableAnimals);
        bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 0.5f);
        butterfly.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 0.5f);
    }

    private void DisableAnimals()
    {
        bee.SetActive(false);
        butterfly.SetActive(false);
        active = false;
    }

    IEnumerator RandomAnim()
    {
        yield return new WaitForSeconds(3f);
        active = true;

        while (true)
        {
            // Coin flip: a value above 0.5 picks the bee, otherwise the butterfly; the null checks
            // keep a new flight from starting while one still runs.
            if (Random.Range(0f, 1f) > 0.5f)
            {
                if (beeFlySequence == null && butterflySequence == null)
                {
                    butterfly.SetActive(false);
                    bee.SetActive(true);
                    if (beeBounce == null)
                    {
                        beeBounce = StartCoroutine(BounceBee());
                    }

                    beeFlySequence = StartCoroutine(MoveBee());
                    yield return beeFlySequence;
                    
                }
            }
            else
            {
                if (beeFlySequence == null && butterflySequence == null)
                {
                    bee.SetActive(false);
                    butterfly.SetActive(true);
                    

                    butterflySequence = StartCoroutine(MoveButterfly());
                    yield return butterflySequence;
                    

                }
            }
            // The pause is counted from the end of the flight, so flights are separated by gaps of
            // 5–20 s.
            yield return new WaitForSeconds(Random.Range(5f, 20f));
        }



    }

    IEnumerator BounceBee()
    {
        while (active)
        {
            // Moves the child image up and down by 0.3 local units in 0.5 s tweens, one full bob
            // per second.
            bee.transform.GetChild(0).transform.DOLocalMoveY(0.3f, 0.5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.5f);
            bee.transform.GetChild(0).transform.DOLocalMoveY(-0.3f, 0.5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.5f);

        }
    }


    IEnumerator MoveBee()
    {
        // Places the bee up to nine places from the end of its siblings, changing which UI
        // elements draw over it; e.g. 12 siblings and randomcount 3 give index 9.
        int totcount = bee.transform.parent.childCount;
        int randomcount = Random.Range(0, 10);

        bee.transform.SetSiblingIndex(totcount - randomcount);

        bee.transform.localScale = Vector3.one * 40;
        

        // Linear flight across 3000 units in 10–11 s, at a random height within ±50 and starting
        // from either side.
        float randomendpos = Random.Range(-50f, 50f);
        float randomduration = Random.Range(10f, 11);
        if (Random.Range(0f, 1f) > 0.5f)
        {           
            bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(.2f, 0.2f);
            bee.transform.localPosition = new Vector3(-1500f, Random.Range(-50f, 50f), 0f);
            bee.transform.DOLocalMove(new Vector3(1500f, randomendpos, 0f), randomduration).SetEase(Ease.Linear);
            yield return new WaitForSeconds(randomduration);
            bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 1f);
        }
        else
        {
            bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(.2f, 0.2f);
            bee.transform.localPosition = new Vector3(1500f, Random.Range(-50f, 50f), 0f);
            // A negative x scale mirrors the image when flying right to left.
            bee.transform.localScale = new Vector3(-40, 40, 40);
            randomendpos = Random.Range(-50f, 50f);
            randomduration = Random.Range(10f, 11);
            bee.transform.DOLocalMove(new Vector3(-1500f, randomendpos, 0f), randomduration).SetEase(Ease.Linear);
            
            yield return new WaitForSeconds(randomduration);
            bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 1f);
        }

        beeFlySequence = null;
    }


    IEnumerator MoveButterfly()
    {
        int totcount = butterfly.transform.parent.childCount;
        int randomcount = Random.Range(0, 10);

        butterfly.transform.SetSiblingIndex(totcount - randomcount);
        butterfly.transform.localScale = Vector3.one * 40;
        
        

        float randomendpos = Random.Range(-50f, 50f);
        // The butterfly flies a wider ±1600 path over 20–22 s, at about half the bee's speed.
        float randomduration = Random.Range(20f, 22);

        if (Random.Range(0f, 1f) > 0.5f)
        {
            butterfly.transform.GetChild(0).GetComponent<AudioSource>().DOFade(.2f, 0.2f);
            butterfly.transform.localPosition = new Vector3(-1600f, Random.Range(-50f, 50f), 0f);
            butterfly.transform.DOLocalMove(new Vector3(1600, randomendpos, 0f), randomduration).SetEase(Ease.Linear);
            yield return new WaitForSeconds(randomduration);
            butterfly.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 1f);
        }
        else
        {
            butterfly.transform.GetChild(0).GetComponent<AudioSource>().DOFade(.2f, 0.2f);
            butterfly.transform.localPosition = new Vector3(1600f, Random.Range(-50f, 50f), 0f);
            butterfly.transform.localScale = new Vector3(-40, 40, 40);
            randomendpos = Random.Range(-50f, 50f);
            randomduration = Random.Range(20f, 22);
            butterfly.transform.DOLocalMove(new Vector3(-1600, randomendpos, 0f), randomduration).SetEase(Ease.Linear);
            yield return new WaitForSeconds(randomduration);
            butterfly.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0, 1f);
        }

        butterflySequence = null;
    }

    IEnumerator BounceButterfly()
    {
        while (active)
        {
            // Integer overload: a whole number of seconds from 6 to 11, used for both the tilt
            // tween and the wait.
            float rand = Random.Range(6, 12);
            butterfly.transform.GetChild(0).DORotate(new Vector3(Random.Range(-10f,10f), 0, 0), rand);

            yield return new WaitForSeconds(rand);
        }
    }

}

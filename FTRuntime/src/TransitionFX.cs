/*
 * On Start, adds camera-shake trauma and flickers the alpha of two sprites while fading them out,
 * then enables the Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionFX : MonoBehaviour
{
    [SerializeField] SpriteRenderer cube2D;
    [SerializeField] SpriteRenderer environment2D;

    void Start()
    {
        StartCoroutine(FlickerTransparency());
        CameraShake.instance.TraumaOverTime(1, 1, 20);    
    }

    IEnumerator FlickerTransparency()
    {
        float lerptimer = 0.0f;
        while (lerptimer < 1.0f)
        {
            // Each outer step adds one frame's time times 3, but each inner loop lasts about 1 s;
            // at 60 fps that is about 20 passes, roughly 20 s in total.
            lerptimer += Time.deltaTime * 3.0f;
            float timer = 0.0f;
            while (timer < 1.0f)
            {
                float rand1 = Random.Range(0.2f, 0.8f);
                float rand2 = Random.Range(0.2f, 0.8f);
                // The alpha moves from the falling baseline toward a new random value on each
                // frame.
                cube2D.color = new Color(1, 1, 1, Mathf.Lerp(1 - lerptimer, rand1 - lerptimer, timer));
                environment2D.color = new Color(1, 1, 1, Mathf.Lerp(1 - lerptimer, rand2 - lerptimer, timer));
                timer += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        yield return new WaitForSeconds(Time.deltaTime);
        }
        GetComponent<Animator>().enabled = true;
    }
}

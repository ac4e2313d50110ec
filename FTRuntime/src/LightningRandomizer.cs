/*
 * Makes a sprite flash at random. After a random start delay it loops forever, each time setting a
 * random Z rotation and a random controller, showing the sprite for a random time, then hiding it
 * for a random delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightningRandomizer : MonoBehaviour
{
    public float playTimeMin;
    public float playTimeMax;
    public float delayMin;
    public float delayMax;
    
    public List<RuntimeAnimatorController> animators;

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    
    private IEnumerator Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        yield return new WaitForSeconds(Random.Range(delayMin, delayMax));

        while (true)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, Random.Range(0f, 360f));
            spriteRenderer.enabled = true;
            float playTime = Random.Range(playTimeMin, playTimeMax);
            // Integer Random.Range excludes its upper bound, so any index can be picked; the list
            // must hold at least one controller.
            animator.runtimeAnimatorController = animators[Random.Range(0, animators.Count)];
            yield return new WaitForSeconds(playTime);
            float delay = Random.Range(delayMin, delayMax);
            spriteRenderer.enabled = false;
            yield return new WaitForSeconds(delay);
        }
    }
}

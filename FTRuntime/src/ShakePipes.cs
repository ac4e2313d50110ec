/*
 * Shared entry point, reached through instance, that switches groups of PipeAnim components on and
 * off. The two coroutines enable each shaker in turn 0.2 s apart, hold for 1 s, then disable them
 * 0.1 s apart. With five shakers this takes 1.0 + 1.0 + 0.5 = 2.5 s. The caller has to start them
 * with StartCoroutine, since only the enumerator is returned. ShakeCoopPipe sets a whole group at
 * once, with no delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShakePipes : MonoBehaviour
{
    public static ShakePipes instance;

    public List<PipeAnim> mazeShakers;
    public List<PipeAnim> bottleShakers;

    public List<PipeAnim> coopPipe1;
    public List<PipeAnim> coopPipe2;
    public List<PipeAnim> coopPipe3;
    public List<PipeAnim> coopPipe4;
    public List<PipeAnim> coopPipe5;
    public List<PipeAnim> coopPipe6;

    private void Awake()
    {
        instance = this;
    }

    public IEnumerator ShakeThePipes()
    {
        // Each yield follows an enable, so the delay also runs after the last shaker, before the
        // 1-second hold begins.
        foreach (PipeAnim shaker in bottleShakers)
        {
            shaker.enabled = true;
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (PipeAnim shaker in bottleShakers)
        {
            shaker.enabled = false;
            yield return new WaitForSeconds(0.1f);
        }

    }

    public IEnumerator ShakeMaze()
    {
        foreach (PipeAnim shaker in mazeShakers)
        {
            shaker.enabled = true;
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (PipeAnim shaker in mazeShakers)
        {
            shaker.enabled = false;
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void ShakeCoopPipe(int index, bool toShake)
    {
        // Indexes 0 to 5 map to coopPipe1 to coopPipe6; any other index changes nothing.
        if (index == 0)
        {
            foreach (PipeAnim shaker in coopPipe1)
            {
                shaker.enabled = toShake;
            }
        }
        if (index == 1)
        {
            foreach (PipeAnim shaker in coopPipe2)
            {
                shaker.enabled = toShake;
            }
        }
        if (index == 2)
        {
            foreach (PipeAnim shaker in coopPipe3)
            {
                shaker.enabled = toShake;
            }
        }
        if (index == 3)
        {
            foreach (PipeAnim shaker in coopPipe4)
            {
                shaker.enabled = toShake;
            }
        }
        if (index == 4)
        {
            foreach (PipeAnim shaker in coopPipe5)
            {
                shaker.enabled = toShake;
            }
        }
        if (index == 5)
        {
            foreach (PipeAnim shaker in coopPipe6)
            {
                shaker.enabled = toShake;
            }
        }
    }
}

/*
 * Spreads cracks across a wall in four chains of objects and ends in a fade to black.
 * IncreaseCrack steps one chain per call and opens the next chain when one reaches its last piece,
 * in the order 1, 2, 3, 4, then the final crack. CrackAnim instead reveals chains 4, 1 and 2 on a
 * timer. Both paths end in TriggerFinalCrack, which brings rubble, shake and fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndCracks : MonoBehaviour
{
    public List<GameObject> crack1;
    public List<GameObject> crack2;
    public List<GameObject> crack3;
    public List<GameObject> crack4;

    /// <summary>
    /// Current piece of each chain, starting at 0; IncreaseCrack advances them.
    /// </summary>
    int crack1Index;
    int crack2Index;
    int crack3Index;
    int crack4Index;

    public GameObject finalCrack;

    public List<Renderer> wallRenderers;
    public List<Rigidbody> chunkRBs;
    public List<GameObject> chunkLights;

    public Animator EyeAnim;
    public Image fadeImg;
    public GameObject fadeText;

    public GameObject rubble;
    public void ShowCracks()
    {
        StartCoroutine(CrackAnim());
    }

    IEnumerator CrackAnim()
    {
        CameraShake.instance.TraumaOverTime(1f, 6f, 2.9f);
        // Pieces appear 0.3 s apart; for example, 5+4+3 pieces reach the final crack after 3.6 s.
        for (int i = 0; i < crack4.Count; i++)
        {
            if(crack4[i].GetComponent<VLB.VolumetricLightBeam>() != null)
            crack4[i].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            crack4[i].SetActive(true);
            yield return new WaitForSeconds(.3f);
        }
        for (int i = 0; i < crack1.Count; i++)
        {
            if (crack1[i].GetComponent<VLB.VolumetricLightBeam>() != null)
                crack1[i].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            crack1[i].SetActive(true);
            yield return new WaitForSeconds(.3f);
        }
        for (int i = 0; i < crack2.Count; i++)
        {
            if (crack2[i].GetComponent<VLB.VolumetricLightBeam>() != null)
                crack2[i].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            crack2[i].SetActive(true);
            yield return new WaitForSeconds(.3f);
        }

        TriggerFinalCrack();
    }
    
    /// <summary>
    /// crackIndex 0–3 selects crack1–crack4; any other value does nothing.
    /// </summary>
    public void IncreaseCrack(int crackIndex)
    {
        if (crackIndex == 0)
        {
            CameraShake.instance.AddTrauma(3f, false);

            // A piece with a collider must also carry a VolumetricLightBeam; the current piece
            // stops taking hits and lights up before the next appears.
            if(crack1[crack1Index].GetComponent<Collider>() != null)
            {                
                crack1[crack1Index].GetComponent<Collider>().enabled = false;
                crack1[crack1Index].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            }
            crack1Index++;
            crack1[crack1Index].SetActive(true);
            // For example, with three pieces in crack1, the second call reaches index 2, the last,
            // and also shows crack2[0] so that chain can advance.
            if(crack1Index == crack1.Count - 1)
            {
                crack2[0].SetActive(true);
            }
        }

        if(crackIndex == 1)
        {
            CameraShake.instance.AddTrauma(3f, false);

            if (crack2[crack2Index].GetComponent<Collider>() != null)
            {                
                crack2[crack2Index].GetComponent<Collider>().enabled = false;
                crack2[crack2Index].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            }
            crack2Index++;
            crack2[crack2Index].SetActive(true);
            if (crack2Index == crack2.Count - 1)
            {
                crack3[0].SetActive(true);
            }
        }

        if(crackIndex == 2)
        {
            CameraShake.instance.AddTrauma(3f, false);

            if (crack3[crack3Index].GetComponent<Collider>() != null)
            {                
                crack3[crack3Index].GetComponent<Collider>().enabled = false;
                crack3[crack3Index].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            }
            crack3Index++;
            crack3[crack3Index].SetActive(true);
            if (crack3Index == crack3.Count - 1)
            {
                crack4[0].SetActive(true);
            }
        }

        if(crackIndex == 3)
        {
            CameraShake.instance.AddTrauma(3f, false);

            if (crack4[crack4Index].GetComponent<Collider>() != null)
            {                
                crack4[crack4Index].GetComponent<Collider>().enabled = false;
                crack4[crack4Index].GetComponent<VLB.VolumetricLightBeam>().enabled = true;
            }
            crack4Index++;
            crack4[crack4Index].SetActive(true);
            if (crack4Index == crack4.Count - 1)
            {
                // Reaching the end of the last chain finishes the wall.
                TriggerFinalCrack();
            }
        }
    }
 
    void TriggerFinalCrack()
    {
        finalCrack.SetActive(true);
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        yield return new WaitForSeconds(1f);
        rubble.SetActive(true);
        CameraShake.instance.AddTrauma(10f, false);
        yield return new WaitForSeconds(2f);
        // Fades to black over about one second of deltaTime, sampled at end of frame.
        for (float timer = 0; timer < 1f; timer += Time.deltaTime)
        {
            fadeImg.color = new Color(0, 0, 0, Mathf.Lerp(0, 1, timer));
            yield return new WaitForEndOfFrame();
        }
        // The last loop pass uses a timer below 1, so full black is set here.
        fadeImg.color = new Color(0, 0, 0, 1);

        fadeText.SetActive(true);
        yield return new WaitForSeconds(5f);
    }

    IEnumerator WallAnimation()
    {
        CameraShake.instance.AddTrauma(10f, false);

        yield return new WaitForSeconds(2f);


        yield return null;
    }

}
